using System.Drawing;
using MelviTec.Domain.Entities;
using Tesseract;

namespace MelviTec.Services.Helpers;

/// <summary>
/// OCR steps shared by the identity card readers.
/// </summary>
public static class OcrHelper
{
    public static Task<Pix> BitmapToTesseractPix(Bitmap bmp)
    {
        var converter = new ImageConverter();
        byte[] imageBytes = (byte[])converter.ConvertTo(bmp, typeof(byte[]));

        Pix pix = Pix.LoadFromMemory(imageBytes);

        return Task.FromResult(pix);
    }

    /// <summary>
    /// Reads the three 30-character machine-readable lines of a new identity card (ICAO TD1): the
    /// document number (series and number) on the first line, the personal number as the first
    /// 13-digit run of the optional data of the first two lines, and the names on the third line.
    /// </summary>
    public static async Task<IdentityCardData> ParseNewFormatMrzLinesAsync(List<string> mrzLines, EventHandler<string>? log)
    {
        var lines = mrzLines.Select(line => line.Replace(" ", "").Trim().ToUpperInvariant()).Where(line => line.Length >= 30).ToList();
        if (lines.Count < 3)
        {
            throw new MelviTec.Domain.Exceptions.SoftwareOperationException("Expected 3 MRZ lines of 30 characters.");
        }

        string line1 = lines[^3], line2 = lines[^2], line3 = lines[^1];
        log?.Invoke(nameof(OcrHelper), "MRZ Data: " + line1 + " " + line2 + " " + line3);
        var icData = new IdentityCardData();

        string documentNumber = line1.Substring(5, 9).TrimEnd('<');
        if (documentNumber.Length > 2)
        {
            icData.CardSeries = documentNumber.Substring(0, 2);
            icData.CardNumber = documentNumber.Substring(2);
        }

        var cnp = System.Text.RegularExpressions.Regex.Match(line1.Substring(15) + "<" + line2.Substring(18, 11), "[0-9]{13}");
        icData.IdentityNumber = cnp.Success ? cnp.Value : string.Empty;
        icData.IsIdentityNumberValid = await CiDataHelper.IsCNPValidAsync(icData.IdentityNumber);

        string[] names = line3.Substring(0, 30).Split("<<", 2);
        icData.FamilyName = names[0].Replace('<', ' ').Trim();
        icData.OtherNames = names.Length > 1 ? names[1].Replace('<', ' ').Trim() : string.Empty;
        icData.IsNameValid = await CiDataHelper.IsNameValidAsync(icData.FamilyName, icData.OtherNames);

        return icData;
    }
}
