/*
 * Drives a signature pad through COM controls: it shows a signing screen, saves the captured
 * signature as a PNG in signaturesDir and raises FinishSigningEvent with the file path.
 * ActivatePadScreen connects, picks a layout from the pad width and calls DisplayOnPad, which
 * builds the screen and hooks DisplayScreen_Handler to the wizard callback. OK on the pad leads to
 * FinishSigning, then to CloseSignWizard, which clears the screen, disconnects and detaches the
 * handler. SignatureScriptIsRunning is true from a successful connect until the wizard closes or
 * no layout matches.
 */
using Microsoft.Extensions.Logging;
using MelviTec.Services.Framework48.Entities;
using MelviTec.Infrastructure.Exceptions;
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace MelviTec.Services.Framework48
{
    public class SignaturePadWrapper
    {
        private const string padFont = "Verdana";

        public event EventHandler<FileEventArgs> FinishSigningEvent;

        public bool SignatureScriptIsRunning { get; private set; }

        private Florentis.SigCtl SigCtl;
        private Florentis.WizCtl WizCtl;
        private Florentis.WizardCallback WizCallback;
        /// <summary>
        /// Signature files are written here with a name built from the current tick count.
        /// </summary>
        private readonly string signaturesDir;

        private readonly ILogger<SignaturePadWrapper> logger;
        /// <summary>
        /// Chosen in ActivatePadScreen; DisplayOnPad reads its fonts, positions and model string,
        /// so it must run only after a width has matched.
        /// </summary>
        private TPad tPad;

        public SignaturePadWrapper(string signaturesDir, ILogger<SignaturePadWrapper> logger)
        {
            this.signaturesDir = signaturesDir;
            this.logger = logger;
            // Made here so FinishSigning can write into the directory without checking it.
            if (!Directory.Exists(this.signaturesDir))
            {
                Directory.CreateDirectory(this.signaturesDir);
            }

            //Activate signpad controls
            SigCtl = (Florentis.SigCtl)Activator.CreateInstance(Florentis.Marshal.GetTypeFromCLSID(Guid.Parse("963B1D81-38B8-492E-ACBE-74801D009E9E")));

            //Create WizControl
            WizCtl = (Florentis.WizCtl)Activator.CreateInstance(Florentis.Marshal.GetTypeFromCLSID(Guid.Parse("7AA34BD8-C52E-4F8B-A890-B478A209071E")));

            //Set customer licence
            WizCtl.Licence = "YOUR_SIGNATURE_SDK_LICENCE";

            //Handler for signpad buttons
            WizCallback = new Florentis.WizardCallback
            {
                EventHandler = null
            };
            // The callback starts with no handler, so pad button events are ignored until
            // DisplayOnPad assigns one.
            WizCtl.SetEventHandler(WizCallback);
        }

        /// <summary>
        /// When PadConnect fails, only a log entry is written: no exception is raised, and
        /// SignatureScriptIsRunning keeps its previous value.
        /// </summary>
        public void ActivatePadScreen()
        {
            //Attempt connection to pad
            if (WizCtl.PadConnect())
            {
                // Set before the pad model is known; cleared again when no layout matches.
                SignatureScriptIsRunning = true;

                logger.LogInformation("tPad detected: " + WizCtl.PadWidth + " x " + WizCtl.PadHeight); //Detect pad type and set parameters

                // The layout depends on pad width alone; widths 640 and 800 get identical layout
                // values and differ only in the model string.
                switch (WizCtl.PadWidth) //Width of signpad
                {
                    case 320:
                        {
                            tPad = new TPad("STU-430 or ePad", 100, 130, 150, 10, 12, 16, 110);
                            break;
                        }

                    case 396:
                        {
                            tPad = new TPad("STU-300", 60, 200, 200, 8, 8, 16, 70);
                            break;
                        }

                    case 640:
                        {
                            tPad = new TPad("STU-500", 300, 360, 390, 16, 22, 32, 110);
                            break;
                        }

                    case 800:
                        {
                            tPad = new TPad("STU-520 or STU-530", 300, 360, 390, 16, 22, 32, 110);
                            break;
                        }

                    default:
                        {
                            // No layout fits this pad, so the pad is released and nothing is
                            // displayed.
                            logger.LogInformation("No compatible device found");
                            SignatureScriptIsRunning = false;
                            WizCtl.PadDisconnect();
                            // Thrown after the pad is released, so DisplayOnPad never runs and the
                            // caller sees the failure.
                            throw new HardwareAccessException("No compatible device found");
                        }
                }

                // Display the Wizard control
                DisplayOnPad();
            }
            else
            {
                logger.LogInformation("Unable to connect to tablet");
            }
        }

        private void DisplayOnPad()
        {
            //reset wizard
            WizCtl.Reset();

            //First text and intial signature line
            WizCtl.Font = tPad.TextFont;
            WizCtl.AddObject(Florentis.ObjectType.ObjectType_Text, "txt", "centre", "top", "Please sign below...", null);
            WizCtl.Font = tPad.SigLineFont;
            // The 396-wide layout is recognised by its model string here and for the buttons
            // below.
            if (tPad.Model == "STU-300") 
                WizCtl.AddObject(Florentis.ObjectType.ObjectType_Text, "txt", "left", tPad.SignatureLineY, "X..............................", null);    //Move line left on STU-300 as pad is too small for in centre
            else 
                WizCtl.AddObject(Florentis.ObjectType.ObjectType_Text, "txt", "centre", tPad.SignatureLineY, "X..............................", null);

            // Add the signature control
            WizCtl.Font = tPad.TextFont;
            // The signature area is bound to SigCtl.Signature, which FinishSigning later reads to
            // check and render the capture.
            WizCtl.AddObject(Florentis.ObjectType.ObjectType_Signature, "Sig", 0, 0, SigCtl.Signature, null);

            //Add label for their name and reason for signing
            WizCtl.AddObject(Florentis.ObjectType.ObjectType_Text, "who", "right", tPad.WhoY, " ", null);                                     //Who field
            WizCtl.AddObject(Florentis.ObjectType.ObjectType_Text, "why", "right", tPad.WhyY, " ", null);                                     //Why field

            //Add Clear and OK buttons
            WizCtl.Font = tPad.ButtonFont;
            if (tPad.Model == "STU-300")
            {
                WizCtl.AddObject(Florentis.ObjectType.ObjectType_Button, "Clear", "right", "middle", "Clear", tPad.ButtonWith);     //Add Clear button
                WizCtl.AddObject(Florentis.ObjectType.ObjectType_Button, "OK", "right", "bottom", "OK", tPad.ButtonWith);    //Add OK button
            }
            else
            {
                WizCtl.AddObject(Florentis.ObjectType.ObjectType_Button, "Clear", "center", "bottom", "Clear", tPad.ButtonWith);     //Add Clear button
                WizCtl.AddObject(Florentis.ObjectType.ObjectType_Button, "OK", "right", "bottom", "OK", tPad.ButtonWith);    //Add OK button

            }

            //Activate callback method from OCX
            WizCallback.EventHandler = DisplayScreen_Handler;

            //Display wizard
            WizCtl.SetEventHandler(WizCallback);
            // The handler is assigned and registered again before Display, so button presses on
            // this screen reach DisplayScreen_Handler.
            WizCtl.Display();
        }

        /// <summary>
        /// Receives pad button events by object id; Clear takes no action here, and only OK ends
        /// signing.
        /// </summary>
        private void DisplayScreen_Handler(object clt, object id, object type)
        {
            switch (id.ToString())
            {
                case "OK":
                    FinishSigning();
                    break;
                case "Clear":
                    break;
                default:
                    logger.LogInformation("Unexpected tPad event: " + id.ToString());
                    break;
            }
        }

        /// <summary>
        /// Without a captured signature, no file is written and no event is raised, but the wizard
        /// is still closed; a subscriber then gets no event at all.
        /// </summary>
        private void FinishSigning()
        {
            logger.LogInformation("scriptCompleted = true;");

            bool signatureRendered;
            string renderPath;
            Florentis.SigObj sigObj;
            sigObj = (Florentis.SigObj)SigCtl.Signature;

            if (sigObj.IsCaptured)
            {
                sigObj.set_ExtraData("AdditionalData", "C# Wizard test: Additional data");

                // Save the signature - save in the main signatures dir
                renderPath = string.Format("{0}/sign_{1}.png", signaturesDir, DateTime.Now.Ticks);
                signatureRendered = RenderSignature(sigObj, renderPath);

                if (signatureRendered)
                {                  
                    FinishSigningEvent?.Invoke(this, new FileEventArgs { FilePath = renderPath });
                }
            }
            CloseSignWizard();
        }

        /// <summary>
        /// Returns true only when rendering did not throw and left a non-empty file at filepath;
        /// any exception, including from the file check, gives false.
        /// </summary>
        private bool RenderSignature(Florentis.SigObj sigObj, string filepath)
        {
            try
            {
                sigObj.RenderBitmap(filepath, 200, 150, "image/png", 0.5f, 0xff0000, 0xffffff, -1, -1, Florentis.RBFlags.RenderOutputFilename | Florentis.RBFlags.RenderColor24BPP | Florentis.RBFlags.RenderEncodeData);
                FileInfo signatureFile = new FileInfo(filepath);
                return signatureFile.Exists && signatureFile.Length > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The flag is cleared before the pad is touched, so it is false even when PadConnect fails
        /// and the method returns early with the handler still attached.
        /// </summary>
        private void CloseSignWizard()
        {
            logger.LogInformation("closeSignWizard()");
            SignatureScriptIsRunning = false;
            
            if (!WizCtl.PadConnect())
                return;

            // Close the wizard
            WizCtl?.Reset();
            WizCtl?.Display(); // Need to redisplay the empty wizard to get it to hide properly

            // Release control
            WizCtl?.PadDisconnect();
    
            // Detaching the handler stops later pad events from reaching FinishSigning; the
            // emptied callback is then registered with the control.
            WizCallback.EventHandler = null;
            WizCtl?.SetEventHandler(WizCallback);
        }
    }
}
