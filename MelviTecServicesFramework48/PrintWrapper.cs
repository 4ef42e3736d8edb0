/*
 * Prints every page of a PDF file on a named printer and reports how many pages were sent. The PDF
 * is loaded with PdfiumViewer. Each PrintPage callback renders page currentPage at the page bounds
 * and printer resolution, then advances the counter.
 */
using MelviTec.Services.Framework48.Entities;
using MelviTec.Infrastructure.Exceptions;
using PdfiumViewer;
using System;
using System.Drawing.Printing;
using System.Threading.Tasks;

namespace MelviTec.Services.Framework48
{
    public class PrintWrapper
    {
        public async Task<PrintCount> Print(string printerName, string filePath)
        {
            int pageCount;
            PrintCount printCount = new PrintCount();
            int currentPage = 0;

            using PrintDocument printDocument = new PrintDocument();
            printDocument.PrinterSettings.PrinterName = printerName;
            // Checked before loading the file, so an unknown printer fails without opening the
            // PDF.
            if (!printDocument.PrinterSettings.IsValid)
            {
                throw new HardwareOperationException($"Printer '{printerName}' not found or not valid");
            }

            try
            {
                using (var document = PdfDocument.Load(filePath))
                {
                    pageCount = printCount.TotalPages = document.PageCount;
                    // HasMorePages stays true until the counter reaches the page count: for 3
                    // pages the handler runs for pages 0, 1 and 2, leaving currentPage, and so
                    // PrintedPages, at 3.
                    printDocument.PrintPage += (object sender, PrintPageEventArgs e) =>
                    {
                        using(var img = document.Render(currentPage, e.PageBounds.Width, e.PageBounds.Height, e.Graphics.DpiX, e.Graphics.DpiY, PdfRenderFlags.None))
                        {
                            e.Graphics.DrawImage(img, e.PageBounds);
                        }
                        e.HasMorePages = ++currentPage < pageCount;
                    };

                    printDocument.Print();
                }
            }
            catch
            {
                throw new HardwareOperationException("Error printing file in wrapper");
            }

            printCount.PrintedPages = currentPage;
            await Task.Delay(1000);

            return printCount;
        }
    }
}
