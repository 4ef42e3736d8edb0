/*
 * Runs a signature-capture session on a pad through the Florentis wizard control.
 * ActivatePadScreen connects, picks a screen layout from the pad's reported width and draws a
 * prompt, a signature box and Clear/OK buttons. Button presses arrive through one shared
 * WizardCallback, whose handler is set while that screen is shown and set back to null when the
 * session closes. On OK, a captured signature is rendered to a PNG in the signatures directory,
 * its path is raised through FinishSigningEvent, and the pad is reset and disconnected.
 */
using Florentis;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using HardwareAccess.Domain;

namespace HardwareAccess.Services
{
    public class SignaturePadService
    {
        private const string padFont = "Verdana";

        private readonly ILogger _logger;
        private readonly ApplicationPaths _applicationPaths;

        private SigCtl SigCtl;
        private WizCtl WizCtl;
        private WizardCallback WizCallback;
        private TPad _pad;

        public SignaturePadService(ApplicationPaths applicationPaths, ILogger<SignaturePadService> logger)
        {
            _applicationPaths = applicationPaths;
            _logger = logger;

            // The folder is created up front so that RenderBitmap in FinishSigning has somewhere
            // to write the PNG.
            if (!Directory.Exists(_applicationPaths.SignaturesDir)) Directory.CreateDirectory(_applicationPaths.SignaturesDir);

            SigCtl = new SigCtl();
            WizCtl = new WizCtl();

            WizCtl.Licence = "YOUR_SIGNATURE_SDK_LICENCE";

            // The callback is registered with a null handler, so pad events are not routed to
            // DisplayScreen_Handler until DisplayOnPad assigns it.
            WizCallback = new WizardCallback();
            WizCallback.EventHandler = null;
            WizCtl.SetEventHandler(WizCallback);
        }

        public event EventHandler<FileEventArgs> FinishSigningEvent;

        /// <summary>
        /// Set true on a successful connect and back to false in CloseSignWizard, including when no
        /// layout matches the pad.
        /// </summary>
        public bool SignatureScriptIsRunning { get; private set; }

        public void ActivatePadScreen()
        {
            bool connected = WizCtl.PadConnect();

            if (connected)
            {
                // This is set before the layout check, so a pad with an unknown width briefly
                // reports a running script until CloseSignWizard clears it.
                SignatureScriptIsRunning = true;
                _logger.LogDebug("_pad detected: " + WizCtl.PadWidth.ToString() + " x " + WizCtl.PadHeight.ToString());

                // The layout is chosen from the reported pad width. An unmatched width has no
                // layout, so the session is closed again: the pad is cleared and disconnected.
                switch (WizCtl.PadWidth)
                {
                    case 396: // STU-300
                        _pad = new TPad("STU-300", 60, 200, 200, 8, 8, 16, 70);
                        break;

                    case 640: // STU-500
                        _pad = new TPad("STU-500", 300, 360, 390, 16, 22, 32, 110);
                        break;

                    case 800: // STU-520 / STU-530
                        _pad = new TPad("STU-520 or STU-530", 300, 360, 390, 16, 22, 32, 110);
                        break;

                    case 320: // STU-430 / ePad
                        _pad = new TPad("STU-430 or ePad", 100, 130, 150, 10, 12, 16, 110);
                        break;
                    default:
                        _logger.LogDebug("No compatible device found");
                        CloseSignWizard();
                        return;
                }

                DisplayOnPad();
            }
            else
            {
                _logger.LogDebug("Unable to connect to tablet");
            }
        }

        private void DisplayOnPad()
        {
            // Reset removes the objects of any earlier screen before this layout is built. Each
            // Font assignment applies to the objects added after it.
            WizCtl.Reset();
            WizCtl.Font = _pad.TextFont;
            WizCtl.AddObject(Florentis.ObjectType.ObjectText, "txt", "centre", "top", "Please sign below...");

            WizCtl.Font = _pad.SigLineFont;
            WizCtl.AddObject(Florentis.ObjectType.ObjectText, "txt", "centre", _pad.signatureLineY, "X..............................");

            WizCtl.Font = _pad.TextFont;
            // The signature box is bound to SigCtl.Signature, the same object FinishSigning later
            // reads to check for and render the ink.
            WizCtl.AddObject(ObjectType.ObjectSignature, "Sig", 0, 0, SigCtl.Signature);
            // The who and why text objects hold a single space and sit right-aligned at the
            // model's whoY and whyY rows.
            WizCtl.AddObject(Florentis.ObjectType.ObjectText, "who", "right", _pad.whoY, " ");
            WizCtl.AddObject(Florentis.ObjectType.ObjectText, "why", "right", _pad.whyY, " ");

            WizCtl.Font = _pad.ButtonFont;
            WizCtl.AddObject(Florentis.ObjectType.ObjectButton, "Clear", "left", "bottom", "Clear", _pad.buttonWith);
            WizCtl.AddObject(Florentis.ObjectType.ObjectButton, "OK", "right", "bottom", "OK", _pad.buttonWith);

            // The handler is attached only after every object exists, so button events from this
            // screen reach DisplayScreen_Handler.
            WizCallback.EventHandler = DisplayScreen_Handler;
            WizCtl.SetEventHandler(WizCallback);

            WizCtl.Display();
        }

        private void DisplayScreen_Handler(object clt, object id, object type)
        {
            // id is the object name given to AddObject, so the cases match the button names "OK"
            // and "Clear". A Clear press takes no action in this handler.
            switch (id.ToString())
            {
                case "OK":
                    {
                        FinishSigning();
                    }
                    break;
                case "Clear":
                    break;
                default:
                    _logger.LogDebug("Unexpected _pad event: " + id.ToString());
                    break;
            }
        }

        private void FinishSigning()
        {
            _logger.LogDebug("FinishSigning scriptCompleted");
            SigObj lSigObj = SigCtl.Signature;
            // If nothing was captured, no file is written and no event is raised, but the session
            // is still closed below.
            if (lSigObj.IsCaptured)
            {
                lSigObj["AdditionalData"] = "C# Wizard test: Additional data";
                // With SignaturesDir "C:/sigs" and a Ticks value of 638000000000000000, this gives
                // "C:/sigs/sign_638000000000000000.png". The ticks keep names from repeating
                // between captures.
                string sigFilePath = string.Format("{0}/sign_{1}.png", _applicationPaths.SignaturesDir, DateTime.Now.Ticks);

                lSigObj.RenderBitmap(sigFilePath, 200, 150, "image/png", 0.5f, 0xFF0000, 0xFFFFFF);

                _logger.LogDebug("Loading image from " + sigFilePath);
                BitmapImage myBitmapImage = new BitmapImage();
                myBitmapImage.BeginInit();

                myBitmapImage.UriSource = new Uri(sigFilePath); // load Image

                _logger.LogDebug("Image loaded successfully");

                myBitmapImage.EndInit();

                if (myBitmapImage != null)
                {
                    // Subscribers receive only the file path and must open the PNG themselves.
                    FinishSigningEvent?.Invoke(this, new FileEventArgs { FilePath = sigFilePath });
                    _logger.LogDebug("FinishSigningEvent.Clear()");
                }
            }
            CloseSignWizard();
        }

        private void CloseSignWizard()
        {
            _logger.LogDebug("closeSignWizard()");
            {
                SignatureScriptIsRunning = false;
                // CloseSignWizard calls PadConnect itself and clears the screen only if that call
                // succeeds. Afterwards the pad is disconnected and the callback handler is set
                // back to null.
                bool connected = WizCtl.PadConnect();
                if (connected)
                {
                    WizCtl?.Reset();
                    WizCtl?.Display();
                    WizCtl?.PadDisconnect();
                    WizCallback.EventHandler = null;
                    WizCtl?.SetEventHandler(WizCallback);
                }
            }
        }
    }

    /// <summary>
    /// Holds the screen layout for one pad model, with y positions, button width and three Verdana
    /// fonts. For example, the STU-500 uses a signature line at y 300, who at 360, why at 390, font
    /// sizes 16, 22 and 32, and buttons 110 wide.
    /// </summary>
    internal class TPad
    {
        private static string padFont = "Verdana";

        public string Model;
        public stdole.IFontDisp TextFont;
        public stdole.IFontDisp ButtonFont;
        public stdole.IFontDisp SigLineFont;
        public int signatureLineY;
        public int whoY;
        public int whyY;
        public int buttonWith;

        public TPad(string model, int signatureLineY, int whoY, int whyY, int textFontSize, int buttonFontSize, int signLineSize, int buttonWith)
        {
            Model = model;
            this.signatureLineY = signatureLineY;
            this.whoY = whoY;
            this.whyY = whyY;
            this.buttonWith = buttonWith;
            TextFont = SetFontProperties(padFont, textFontSize);
            ButtonFont = SetFontProperties(padFont, buttonFontSize);
            SigLineFont = SetFontProperties(padFont, signLineSize);
        }

        /// <summary>
        /// Creates an OLE StdFont and returns it as IFontDisp, the type that WizCtl.Font is
        /// assigned from in DisplayOnPad.
        /// </summary>
        private stdole.IFontDisp SetFontProperties(string fontName, int fontSize)
        {
            stdole.IFontDisp font = (stdole.IFontDisp)new stdole.StdFont();
            font.Name = fontName;
            font.Size = fontSize;
            return font;
        }
    }

    /// <summary>
    /// Carries the path of the saved signature PNG to FinishSigningEvent subscribers.
    /// </summary>
    public class FileEventArgs : EventArgs
    {
        public string FilePath { get; set; }
    }
}
