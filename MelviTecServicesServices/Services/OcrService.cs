/*
 * Holds the image and text steps behind identity card reading. ProcessByOrientation decodes a
 * base64 image, keeps its upper or lower half, sharpens and denoises it, runs Tesseract on it, and
 * returns only the lines shaped like the card's coded lines for the given scan type. ParseText
 * splits such lines into family name, other names, a 13-digit number, and card series and number.
 * It checks the name and the number through CiDataHelper.
 */
namespace MelviTec.Services.Services;

using Microsoft.Extensions.Logging;
using MelviTec.AplicationCore.Contracts;
using MelviTec.Services.Helpers;
using MelviTec.Domain.Entities.Scan;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using MelviTec.Domain.Entities;
using MelviTec.Domain.Enums;
using Tesseract;

internal class OcrService : IOcrService
{
    public async Task<IdentityCardData> ParseText(string? nameLine, string? cnpLine)
    {
        var item = new IdentityCardData();

        // Example: "ABCDEPOP<<ION<ANA<<<" splits into "ABCDEPOP", "ION<ANA" and "<". Dropping the
        // first five characters gives the family name "POP", and the rest become "ION ANA" once
        // the trailing spaces are trimmed.
        var names = nameLine?.Split("<<") ?? Array.Empty<string>();

        if (names.Length >= 2)
        {
            var fName = names[0].Substring(5);
            item.FamilyName = fName.Replace('<', ' ');

            for (var i = 1; i < names.Length; i++)
            {
                if(!string.IsNullOrEmpty(names[i])) item.OtherNames += names[i].Replace('<', ' ')+" ";
            }

            item.OtherNames = item.OtherNames.TrimEnd();
        }

        item.IsNameValid = await CiDataHelper.IsNameValidAsync(item.FamilyName, item.OtherNames);

        // Two six-character pieces at offsets 13 and 29 form the number, and a non-digit in either
        // returns the item with only the name fields filled. With no cnpLine both pieces are null,
        // the digit checks are skipped, and the candidates below become the single digits 1 to 9.
        var cnp1 = cnpLine?.Substring(13, 6);
        var cnp2 = cnpLine?.Substring(29, 6);

        for (var i = 0; i < cnp1?.Length; i++)
        {
            if (cnp1 != null && !char.IsNumber(cnp1[i]))
            {
                return item;
            }
        }

        for (var i = 0; i < cnp2?.Length; i++)
        {
            if (cnp2 != null && !char.IsNumber(cnp2[i]))
            {
                return item;
            }
        }

        // The leading digit is not taken from the line; each of 1 to 9 is tried in front of the
        // twelve digits. For example, pieces "850312" and "401234" give "1850312401234",
        // "2850312401234" and so on, and the first candidate that CiDataHelper accepts is kept.
        for (var i = 1; i < 10; i++)
        {
            var cnp = i + cnp1 + cnp2;

            if (await CiDataHelper.IsCNPValidAsync(cnp))
            {
                item.IdentityNumber = cnp;

                break;
            }
        }

        item.IsIdentityNumberValid = await CiDataHelper.IsCNPValidAsync(item.IdentityNumber);

        // Series is the first two characters and number the next six, read whatever the number
        // checks above found.
        item.CardSeries = cnpLine?.Substring(0, 2) ?? string.Empty;
        item.CardNumber = cnpLine?.Substring(2, 6) ?? string.Empty;

        return item;
    }

    [SupportedOSPlatform("windows")]
    public async Task<List<string>> ProcessByOrientation(string base64Image, bool back, ScanType scanType, TesseractEngine? engine, EventHandler<string>? logMessageEvent)
    {
        var resultList = new List<string>();

        using (var ms = new MemoryStream(Convert.FromBase64String(base64Image)))
        using (var sourceImage = new Bitmap(ms))
        using (var croppedImage =
               new Bitmap(sourceImage.Width, sourceImage.Height / 2))
        using (var graphics = Graphics.FromImage(croppedImage))
        {
            // Halves use integer division: a 1001-pixel-high image gives a 500-pixel crop,
            // starting at row 500 for the back and at row 0 otherwise.
            var soursceRectangle = back
                ? new Rectangle(0, sourceImage.Height / 2, sourceImage.Width, sourceImage.Height / 2)
                : new Rectangle(0, 0, sourceImage.Width, sourceImage.Height / 2);

            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

            graphics.DrawImage(sourceImage, new Rectangle(0, 0, sourceImage.Width, sourceImage.Height / 2),
                soursceRectangle, GraphicsUnit.Pixel);

            // Sharpen's result is used when it is not null, otherwise the plain crop is used. The
            // denoised copy is what gets saved, measured and read.
            using var no_noise = ImageManipulation.RemoveNoise(ImageManipulation.Sharpen(croppedImage, 1.0) ?? croppedImage);
            // The processed image goes to a temporary file of its own, removed when this scan ends.
            using var processedImageFile = new FileStream(Path.GetTempFileName(), FileMode.Create, FileAccess.Write, FileShare.None, 4096, FileOptions.DeleteOnClose);
            no_noise.Save(processedImageFile, ImageFormat.Bmp);

            logMessageEvent?.Invoke("ProcessByOrientation", "ImageSize: " + no_noise.Size);

            // Without an engine no text is read, and the list comes back empty.
            if (engine != null)
            {

            using var pix = await OcrHelper.BitmapToTesseractPix(no_noise);

            using (var page = engine.Process(pix, PageSegMode.SparseText))
            {
                var text = page.GetText();

                using (var iter = page.GetIterator())
                {
                    iter.Begin();

                    do
                    {
                        var line = iter.GetText(PageIteratorLevel.TextLine);

                        if (line is not null)
                        {
                            // Spaces and line breaks are removed before the length test, so a line
                            // read as separate groups still counts as one line.
                            var textLine = line.Replace(" ", string.Empty).Replace("\n", string.Empty);

                            switch (scanType)
                            {
                                // Only 36-character lines containing a '<' are kept for the older
                                // card, and only 30-character ones for the newer card. Any other
                                // scan type keeps nothing.
                                case ScanType.IdentityCard when textLine.Length == 36 && textLine.Contains('<'):
                                    resultList.Add(textLine);
                                    break;
                                case ScanType.NewIdentityCard when textLine.Length == 30 && textLine.Contains('<'):
                                    resultList.Add(textLine);
                                    break;
                            }
                        }
                    }
                    // Moves to the next text line in the paragraph, else to the next paragraph in
                    // the block, else to the next block, so the loop walks line by line through
                    // the whole page.
                    while (iter.Next(PageIteratorLevel.Para, PageIteratorLevel.TextLine) ||
                           iter.Next(PageIteratorLevel.Block, PageIteratorLevel.Para) ||
                           iter.Next(PageIteratorLevel.Block));
                }
            }
            }

            return resultList;
        }
    }
}
