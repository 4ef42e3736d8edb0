/*
 * Event data carrying a file path, raised by SignaturePadWrapper with the rendered signature
 * image.
 */
using System;

namespace MelviTec.Services.Framework48
{
    public class FileEventArgs : EventArgs
    {
        public string FilePath { get; set; } = string.Empty;
    }
}
