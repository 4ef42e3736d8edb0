/*
 * Wraps a plain delegate as the library's DisconnectCallbackCs, so the caller's action runs
 * whenever onDisconnect is called.
 */
using HardwareAccess.Others;
using soldetec;
using System;

namespace HardwareAccess.Helpers
{
    public class DisconnectCallbackImpl : DisconnectCallbackCs
    {
        System.Action disconnectHandler;

        public DisconnectCallbackImpl(System.Action disconnectHandler)
        {
            this.disconnectHandler = disconnectHandler;
        }


        //! Used when POS disconnects
        public override void onDisconnect()
        {
            // A null handler is skipped.
            disconnectHandler?.Invoke();
        }
    }
}
