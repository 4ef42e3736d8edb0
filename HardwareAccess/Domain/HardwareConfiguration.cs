using System;

namespace HardwareAccess.Domain
{
    /**
     * Model used for holding all the Hardware configuration.
     */
    public class HardwareConfiguration
    {
        //! The Payment device serial port
        public string PosCom { get; set; }

        //! The POS COM reading timeout
        public TimeSpan PosTimeout { get; set; }

        //! The microcontroller serial port
        public string MicroControllerCom { get; set; }
    }
}
