/*
 * Reads identity card data from a base64 image by having the OCR service crop, clean and scan one
 * half of the picture, then turning the lines it finds into IdentityCardData. One Tesseract engine
 * is built once in the constructor from the training data folder with English and handed to every
 * scan. The older card is tried on the lower half first and then on the upper half, and its lines
 * are parsed by the OCR service. The newer card is read from the lower half only and parsed by
 * OcrHelper. Both methods raise LogMessageEvent with the lines found and report failures as
 * SoftwareOperationException.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using MelviTec.AplicationCore.Contracts;
using MelviTec.Domain.Entities;
using MelviTec.Domain.Entities.Scan;
using MelviTec.Domain.Enums;
using MelviTec.Domain.Exceptions;
using MelviTec.Services.Helpers;
using Tesseract;

namespace MelviTec.Services.Services;

public class IdentityCardOcrService : IIdentityCardOcrService
{
    private readonly TesseractEngine engine;
    private readonly IOcrService ocrService;

    public IdentityCardOcrService(string? ocrTrainingData, IOcrService ocrService)
    {
        // A missing or null configured path falls back to a tessdata folder relative to the
        // working directory. Directory.Exists returns false for null, so having no path set also
        // leads to the fallback.
        var trainingDataPath = ocrTrainingData;
        if (!Directory.Exists(trainingDataPath))
        {
            if (Directory.Exists("tessdata"))
            {
                trainingDataPath = "tessdata";
            }
            else
            {
                throw new SoftwareOperationException("Could not find OCR training data.");
            }
        }

        engine = new TesseractEngine(trainingDataPath, "eng", EngineMode.Default);
        this.ocrService = ocrService;
    }

    /// <summary>
    /// Raised with progress text and the lines found; it is also passed into the OCR service and
    /// OcrHelper, so their messages reach the same subscribers.
    /// </summary>
    public event EventHandler<string> LogMessageEvent;

    [SupportedOSPlatform("windows")]
    public async Task<IdentityCardData> OcrOldIC(string base64Image)
    {
        try
        {
            var mrzLines = new List<string>();

            mrzLines = await ocrService.ProcessByOrientation(base64Image, true, ScanType.IdentityCard,
                engine, LogMessageEvent);

            // Passing true above selects the lower half of the image. With two lines, the first is
            // the name line and the second the number line; with three or more, only the last is
            // used. A single line holding "<<<" is taken as a name line, and any other as a number
            // line.
            if (mrzLines.Count >= 1)
            {
                if (mrzLines.Count == 2)
                {
                    LogMessageEvent?.Invoke(this, "MRZ Data: " + mrzLines[^2] + " " + mrzLines[^1]);
                    return await ocrService.ParseText(mrzLines[^2], mrzLines[^1]);
                }

                LogMessageEvent?.Invoke(this, "MRZ Data: " + mrzLines[^1]);
                return mrzLines[^1].Contains("<<<") ? await ocrService.ParseText(mrzLines[^1], null) : await ocrService.ParseText(null, mrzLines[^1]);
            }


            // When the lower half gave nothing usable, the upper half is scanned instead, with the
            // same rules for the lines it returns.
            mrzLines = await ocrService.ProcessByOrientation(base64Image, false, ScanType.IdentityCard,
                engine, LogMessageEvent);

            if (mrzLines.Count < 1) throw new SoftwareOperationException("Could not read Identity Card information.");

            if (mrzLines.Count == 2)
            {
                LogMessageEvent?.Invoke(this, "MRZ Data: " + mrzLines[^2] + " " + mrzLines[^1]);
                return await ocrService.ParseText(mrzLines[^2], mrzLines[^1]);
            }

            LogMessageEvent?.Invoke(this, "MRZ Data: " + mrzLines[^1]);
            return mrzLines[^1].Contains("<<<")
                ? await ocrService.ParseText(mrzLines[^1], null)
                : await ocrService.ParseText(null, mrzLines[^1]);
        }
        catch (SoftwareOperationException)
        {
            throw;
        }
        catch
        {
            // Any other error, such as a bad base64 string or an unreadable image, is replaced by
            // this fixed message, so callers see only one exception type.
            throw new SoftwareOperationException("Could not read Identity Card information.");
        }
    }

    [SupportedOSPlatform("windows")]
    public async Task<IdentityCardData> OcrNewIC(string base64Image)
    {
        try
        {
            var mrzLines = await ocrService.ProcessByOrientation(base64Image, true, ScanType.NewIdentityCard,
                engine, LogMessageEvent);

            // Lines come back only if they are 30 characters long and contain a '<', so fewer than
            // three means the lower half gave no complete set.
            if (mrzLines.Count < 3)
            {
                throw new SoftwareOperationException("Could not read new format Identity Card information. Expected 3 MRZ lines.");
            }

            return await OcrHelper.ParseNewFormatMrzLinesAsync(mrzLines, LogMessageEvent);
        }
        catch (SoftwareOperationException)
        {
            throw;
        }
        catch (Exception exc)
        {
            // The underlying message is logged here before it is replaced by the fixed one.
            LogMessageEvent?.Invoke(this, "New IC OCR Error: " + exc.Message);
            throw new SoftwareOperationException("Could not read new format Identity Card information.");
        }
    }
}
