/*
 * Bundles the layout settings for one pad model: a model name, Y positions for a signature line
 * and two text rows, a button width, and three fonts. The constructor copies the positions and
 * width, then builds each font through setFontProperties using the shared static face name and a
 * size the caller gives. Each font is a COM object created from a fixed class ID. If that object
 * does not expose IFontDisp, the font property is left null.
 */
using System;
using System.Runtime.InteropServices;

namespace MelviTec.Services.Framework48.Entities
{
    class TPad
    {
        String model = "";
        stdole.IFontDisp textFont = null;
        stdole.IFontDisp buttonFont = null;
        stdole.IFontDisp sigLineFont = null;
        int signatureLineY = 0;
        int whoY = 0;
        int whyY = 0;
        int buttonWith = 0;

        /// <summary>
        /// Because this field is static, every instance uses the same face, and only the sizes
        /// differ between the three fonts.
        /// </summary>
        static String padFont = "Verdana";

        public string Model
        {
            get { return model; }
            set { model = value; }
        }

        public stdole.IFontDisp TextFont
        {
            get { return textFont; }
            set { textFont = value; }
        }

        public stdole.IFontDisp ButtonFont
        {
            get { return buttonFont; }
            set { buttonFont = value; }
        }

        public stdole.IFontDisp SigLineFont
        {
            get { return sigLineFont; }
            set { sigLineFont = value; }
        }

        public int SignatureLineY
        {
            get { return signatureLineY; }
            set { signatureLineY = value; }
        }

        public int WhoY
        {
            get { return whoY; }
            set { whoY = value; }
        }

        public int WhyY
        {
            get { return whyY; }
            set { whyY = value; }
        }

        public int ButtonWith
        {
            get { return buttonWith; }
            set { buttonWith = value; }
        }

        public TPad(String model,int signatureLineY,int whoY,int whyY,int textFontSize,int buttonFontSize,int signLineSize,int buttonWith)
        {
            this.Model = model;
            this.SignatureLineY = signatureLineY;
            this.WhoY = whoY;
            this.WhyY = whyY;
            this.ButtonWith = buttonWith;

            this.TextFont = setFontProperties(padFont, textFontSize);
            this.ButtonFont = setFontProperties(padFont, buttonFontSize);
            this.SigLineFont = setFontProperties(padFont, signLineSize);
        }


        stdole.IFontDisp setFontProperties(String fontName, int fontSize)
        {
            stdole.IFontDisp font = null;
            // The assignment inside the condition leaves font null when the created object does
            // not implement IFontDisp. In that case the name and size are never set and null is
            // returned.
            if ((font = Activator.CreateInstance(Florentis.Marshal.GetTypeFromCLSID(new Guid("0BE35203-8F91-11CE-9DE3-00AA004BB851"))) as stdole.IFontDisp) != null)
            {
                font.Name = fontName;
                font.Size = fontSize;
            }

            return font;
        }

    }

   
}
