/*
 * Reads the MRZ lines of an identity card image with Tesseract and parses them into
 * IdentityCardData. RunOcrOnBase64Image tries the bottom half of the image first and then the top
 * half, stopping at the first half that yields two qualifying lines. processByOrientation crops,
 * enlarges, sharpens and greys a half before OCR. parseText turns the last two lines into names,
 * an identity number and a card series and number. One TesseractEngine is built in the
 * constructor, reused for every read, and released by Dispose.
 */
using HardwareAccess.Domain;
using HardwareAccess.Exceptions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using Tesseract;

namespace MelriNo.Services;

public class IdentityCardOcrService : IDisposable
{
    public event EventHandler<string>? LogMessageEvent;
    private readonly TesseractEngine engine;

    public IdentityCardOcrService(HardwareAccess.Domain.ApplicationPaths applicationPaths)
    {
        string tessdataPath;
        // The configured OcrTrainingData folder is used when it exists. Otherwise a tessdata
        // folder relative to the working directory is used, and with neither the constructor
        // throws.
        if (!Directory.Exists(applicationPaths.OcrTrainingData))
        {
            if (!Directory.Exists("tessdata"))
                throw new SoftwareOperationException("Could not find OCR training data.");

            tessdataPath = "tessdata";
        }
        else
            tessdataPath = applicationPaths.OcrTrainingData;

        engine = new(tessdataPath, "eng", EngineMode.Default);
    }

    public List<string> processByOrientation(string base64Image, bool back)
    {
        List<string> mrzLines = new List<string>();

        // Convert base64 image to bitmap
        byte[] imageBytes = Convert.FromBase64String(base64Image);
        using (var ms = new MemoryStream(imageBytes))
        {
            using (Bitmap originalImage = new Bitmap(ms))
            using (Bitmap image = new Bitmap(originalImage.Width, originalImage.Height / 2))
            using (Graphics graphics = Graphics.FromImage(image))
            {
                // back selects the lower half. Integer halving loses a row on odd heights: at
                // height 1001 each half is 500 rows and the bottom half starts at row 500, so row
                // 1000 is never read.
                var sourceRect = back ? new Rectangle(0, originalImage.Height / 2, originalImage.Width, originalImage.Height / 2): new Rectangle(0, 0, originalImage.Width, originalImage.Height / 2);

                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

                graphics.DrawImage(originalImage,
                                   new Rectangle(0, 0, originalImage.Width, originalImage.Height / 2),
                                   sourceRect,
                                   GraphicsUnit.Pixel);

                // Sharpen disposes the bitmap it receives, so tripledBmp must not be used after
                // this call. sharpened is a separate bitmap owned here.
                var tripledBmp = ImageManipulation.TripleSize(image);
                using var sharpened = ImageManipulation.Sharpen(tripledBmp, 1);
                ImageManipulation.ToGrayScale(sharpened);

                // The processed image goes to a temporary file of its own, removed when this read ends.
                using var processedImageFile = new FileStream(Path.GetTempFileName(), FileMode.Create, FileAccess.Write, FileShare.None, 4096, FileOptions.DeleteOnClose);
                sharpened.Save(processedImageFile, ImageFormat.Bmp);
                LogMessageEvent?.Invoke(this, "ImageSize: " + sharpened.Size.ToString());

                using Pix pix = BitmapToTesseractPix(sharpened);

                // SparseText makes Tesseract find as much text as it can in no particular order,
                // without assuming a page layout.
                using (var page = engine.Process(pix, PageSegMode.SparseText))
                {
                    var text = page.GetText();

                    using (var iterator = page.GetIterator())
                    {
                        iterator.Begin();

                        // The three loops visit every text line of every paragraph of every block.
                        // The continue on a null line jumps to the inner while condition, so the
                        // iterator still advances.
                        do
                        {
                            do
                            {
                                do
                                {
                                    var currentText = iterator.GetText(PageIteratorLevel.TextLine);
                                    if (currentText == null)
                                        continue;
                                    currentText = currentText.Replace(" ", "");
                                    currentText = currentText.Replace("\n", "");
                                    // A line is kept only if it is exactly 36 characters long once
                                    // spaces and newlines are removed.
                                    if (currentText.Length == 36)
                                        mrzLines.Add(currentText);
                                }
                                while (iterator.Next(PageIteratorLevel.Para, PageIteratorLevel.TextLine));
                            } while (iterator.Next(PageIteratorLevel.Block, PageIteratorLevel.Para));
                        } while (iterator.Next(PageIteratorLevel.Block));
                    }
                }
            }
        }


        return mrzLines;
    }

    public IdentityCardData RunOcrOnBase64Image(string base64Image)
    {
        try
        {
            List<string> mrzLines = new List<string>();

            mrzLines = processByOrientation(base64Image, true);
            
            // Only the last two qualifying lines are parsed, so earlier 36-character lines are
            // ignored.
            if (mrzLines.Count >= 2)
            {
                LogMessageEvent?.Invoke(this, "MRZ Data: " + mrzLines[mrzLines.Count - 2] + " " + mrzLines[mrzLines.Count - 1]);
                return parseText(mrzLines[mrzLines.Count - 2], mrzLines[mrzLines.Count - 1]);
            }

            // When the bottom half gives fewer than two lines, the same image is decoded again and
            // its top half is tried.
            mrzLines = processByOrientation(base64Image, false);

            if (mrzLines.Count >= 2)
            {
                LogMessageEvent?.Invoke(this, "MRZ Data: " + mrzLines[mrzLines.Count - 2] + " " + mrzLines[mrzLines.Count - 1]);
                return parseText(mrzLines[mrzLines.Count - 2], mrzLines[mrzLines.Count - 1]);
            }
            throw new SoftwareOperationException("Could not read Identity Card information.");
        }
        catch (SoftwareOperationException)
        {
            throw;
        }
        catch
        {
            // Any other failure, such as bad Base64, unreadable image data or a line too short for
            // parseText's Substring calls, is reported with the same message. Callers therefore
            // only catch SoftwareOperationException.
            throw new SoftwareOperationException("Could not read Identity Card information.");
        }
    }

    private IdentityCardData parseText(string nameLine, string cnpLine)
    {
        IdentityCardData icData = new IdentityCardData();

        // For example, XXXXXPOP<<ION<ANA<< splits into XXXXXPOP, an empty piece, ION, ANA and two
        // more empty pieces, which gives FamilyName POP and OtherNames "ION ANA".
        string[] words = nameLine.Split('<');

        if (words.Length >= 2)
        {
            for (int i = 0; i < words.Length; i++)
            {
                if (i == 0)
                {
                    string word = words[i];
                    // The first five characters of the first piece are skipped, and a piece
                    // shorter than five characters throws.
                    word = word.Substring(5);
                    if (!string.IsNullOrEmpty(word))
                        icData.FamilyName = word;
                }
                else
                {
                    if (!string.IsNullOrEmpty(words[i]))
                        icData.OtherNames+=words[i]+ " ";
                }
            }

            icData.OtherNames = icData.OtherNames.TrimEnd();
        }

        icData.IsNameValid = isNameValid(icData.FamilyName, icData.OtherNames);

        // Takes six characters at offset 13 and six at offset 29 of the second line. Any non-digit
        // returns early with IdentityNumber, CardSeries and CardNumber left unset.
        string cnp1 = cnpLine.Substring(13, 6);
        string cnp2 = cnpLine.Substring(29, 6);

        for (int i = 0; i < cnp1.Length; i++)
            if (!char.IsNumber(cnp1[i]))
                return icData;

        for (int i = 0; i < cnp2.Length; i++)
            if (!char.IsNumber(cnp2[i]))
                return icData;
        
        // The leading digit is not read from the line. Digits 1 to 9 are tried in front of the
        // twelve, and the first string isCNPValid accepts is kept; for example, 1 + 850312 +
        // 401234 gives 1850312401234.
        for(int i = 1; i < 10; i++)
        {
            string cnp = i.ToString() + cnp1 + cnp2;
            if (isCNPValid(cnp))
            {
                icData.IdentityNumber = cnp;
                break;
            }
        }

        // The check runs again on whatever IdentityNumber holds, so the flag is false when no
        // leading digit was accepted.
        icData.IsIdentityNumberValid = isCNPValid(icData.IdentityNumber);

        // These fields are set only when both six-character groups were numeric.
        icData.CardSeries = cnpLine.Substring(0, 2);
        icData.CardNumber = cnpLine.Substring(2, 6);
        

        return icData;
    }

    public void Dispose()
    {
        engine.Dispose();
    }
}
