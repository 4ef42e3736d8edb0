/*
 * Turns the event-driven signature pad wrapper into one awaitable call that returns the signed
 * file's name and bytes once the pad reports the signing finished.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MelviTec.AplicationCore.Contracts;
using MelviTec.Domain.Entities.Scan;
using MelviTec.Services.Framework48;

namespace MelviTec.Services.Services;

public class ModernSignaturePadService : IModernSignaturePadService
{
    private readonly SignaturePadWrapper legacyWrapper;

    public ModernSignaturePadService(SignaturePadWrapper signaturePadWrapper)
    {
        legacyWrapper = signaturePadWrapper;
    }

    public async Task<FileScan> ReadSignatureAsync()
    {
        // Stays unset until the wrapper reports a finished signing. The wait has no timeout, so
        // the call does not return until that happens.
        using var waitForSignature = new ManualResetEvent(false);
        FileScan fileScanned = null;
        // The handler is removed again when this call ends, so a later signing runs only the later
        // call's handler.
        EventHandler<FileEventArgs> finishSigning = (_, args) =>
        {
            fileScanned = new FileScan
            {
                FileName = new FileInfo(args.FilePath).Name,
                Content = File.ReadAllBytes(args.FilePath)
            };

            waitForSignature.Set();
        };
        legacyWrapper.FinishSigningEvent += finishSigning;

        try
        {
            legacyWrapper.ActivatePadScreen();

            // The blocking wait runs on a thread-pool thread, so the caller's thread is not held
            // while the pad is in use.
            await Task.Run(() => waitForSignature.WaitOne());
        }
        finally
        {
            legacyWrapper.FinishSigningEvent -= finishSigning;
        }

        return fileScanned;
    }
}
