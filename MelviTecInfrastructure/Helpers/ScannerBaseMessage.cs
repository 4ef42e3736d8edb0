/*
 * JSON messages exchanged with the scanning service: a base class that carries the MessageType,
 * with Newtonsoft helpers that serialize any message and read one back as a given type, and
 * derived messages that start a scan, report a scanned page and report an error.
 */
using System;
using MelviTec.Domain.Emuns;

namespace MelviTec.Infrastructure.Helpers
{
    public class ScannerBaseMessage
    {
        public MessageType MessageType { set; get; }

        public static string ToString<T>(T message)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(message);
        }

        public static T FromString<T>(string json)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
        }
    }

    public class StartScanMessage : ScannerBaseMessage
    {
        public string Directory { get; set; }
    }

    public class PageScannedMessage : ScannerBaseMessage
    {
        public string ImageFront { set; get; }
        public string ImageBack { set; get; }
        public string OutputFolder { set; get; }
    }

    public class ScanErrorMessage : ScannerBaseMessage
    {
        public string Message { get; set; }
    }
}
