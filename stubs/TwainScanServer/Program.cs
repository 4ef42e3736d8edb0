// Stand-in for the TWAIN scan server (ScannerClient/TwainScanServer.exe) that ScannerHelper starts and
// ScannersService talks to. No scanner is driven: a scan request is answered by copying the sample images
// it is given into the requested folder and reporting them as the scan server does.
//
// Protocol (loopback TCP): each frame is 1 byte packet type (1 = Message), a 4-byte little-endian length,
// then that many bytes of UTF-8 JSON. Request: {"MessageType": scanDocument | scanIDCardFront, "Directory": dir},
// the type as a name or as its number (3 = scanDocument, 5 = scanIDCardFront, 6 = a Canon document scan).
// Answers, with the type as a name: pageScanned {ImageFront, ImageBack, OutputFolder} per sheet, then
// scanFinished; or error {Message}; or feederEmptyError {Message} when the sample folder holds no image.
// Each image is written as <yyyyMMdd_HHmmss_fff>_<sample file name> and reported by that plain file name.
//
// Settings (command line --Name=value, else environment TwainScanServer__Name, else the default):
//   Port             TCP port on 127.0.0.1, default 7575.
//   DocumentSamples  folder of document pages, one page per image, default samples/document beside the exe.
//   CardSamples      folder of the card's faces as they lie in the scanner, first by name toward the scan head
//                    (ImageFront), the next one ImageBack; default samples/card-old beside the exe.
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace TwainScanServer;

public static class Program
{
    static readonly string[] imageExtensions = [".png", ".jpg", ".jpeg", ".bmp", ".tif", ".tiff"];

    static string[] arguments = [];

    public static async Task Main(string[] args)
    {
        arguments = args;
        var port = int.Parse(Setting("Port", "7575"));
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"TwainScanServer stand-in listening on 127.0.0.1:{port}");

        while (true)
        {
            var client = await listener.AcceptTcpClientAsync();
            _ = Task.Run(() => ServeAsync(client));
        }
    }

    static string Setting(string name, string defaultValue)
    {
        var prefix = "--" + name + "=";
        var argument = arguments.FirstOrDefault(a => a.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
        return argument?[prefix.Length..] ?? Environment.GetEnvironmentVariable("TwainScanServer__" + name) ?? defaultValue;
    }

    static async Task ServeAsync(TcpClient client)
    {
        using (client)
        {
            var stream = client.GetStream();
            var header = new byte[5];

            try
            {
                while (await ReadFullAsync(stream, header))
                {
                    var payload = new byte[BinaryPrimitives.ReadInt32LittleEndian(header.AsSpan(1))];
                    if (!await ReadFullAsync(stream, payload)) break;
                    if (header[0] != 1) continue;

                    var request = Encoding.UTF8.GetString(payload);
                    Console.WriteLine("TwainScanServer request: " + request);
                    foreach (var answer in Scan(request))
                    {
                        await SendAsync(stream, answer);
                    }
                }
            }
            catch (IOException)
            {
                // The client closed the connection.
            }
        }
    }

    static IEnumerable<object> Scan(string request)
    {
        try
        {
            using var json = JsonDocument.Parse(request);
            var messageType = Property(json.RootElement, "MessageType");
            var directory = Property(json.RootElement, "Directory")?.GetString();
            var kind = messageType?.ValueKind == JsonValueKind.Number ? messageType.Value.GetInt32().ToString() : messageType?.GetString()?.ToLowerInvariant();
            var document = kind is "scandocument" or "startscan" or "startscancanon" or "3" or "6";
            var card = kind is "scanidcardfront" or "startscanci" or "scanidentitycard" or "5";

            if (!document && !card)
                return [new { MessageType = "error", Message = $"Unknown scan request: {messageType}" }];
            if (string.IsNullOrEmpty(directory))
                return [new { MessageType = "error", Message = "No output directory given." }];

            var samples = Setting(document ? "DocumentSamples" : "CardSamples", Path.Combine(AppContext.BaseDirectory, "samples", document ? "document" : "card-old"));
            if (!Directory.Exists(samples))
                return [new { MessageType = "error", Message = $"Scanner not ready: sample folder {samples} not found." }];

            var images = Directory.GetFiles(samples).Where(f => imageExtensions.Contains(Path.GetExtension(f).ToLowerInvariant())).Order().ToArray();
            if (images.Length == 0)
                return [new { MessageType = "feederEmptyError", Message = document ? "The document feeder is empty." : "No card in the scanner." }];

            Directory.CreateDirectory(directory);
            var stamp = DateTime.Now.ToString("yyyyMMdd_HHmmss_fff");
            var answers = new List<object>();

            if (document)
            {
                foreach (var image in images)
                {
                    answers.Add(new { MessageType = "pageScanned", ImageFront = Copy(image, directory, stamp), ImageBack = (string?)null, OutputFolder = directory });
                }
            }
            else
            {
                var back = images.Length > 1 ? Copy(images[1], directory, stamp) : null;
                answers.Add(new { MessageType = "pageScanned", ImageFront = Copy(images[0], directory, stamp), ImageBack = back, OutputFolder = directory });
            }

            answers.Add(new { MessageType = "scanFinished" });
            return answers;
        }
        catch (Exception exception)
        {
            return [new { MessageType = "error", Message = exception.Message }];
        }
    }

    static JsonElement? Property(JsonElement element, string name)
    {
        if (element.ValueKind != JsonValueKind.Object) return null;
        foreach (var property in element.EnumerateObject())
        {
            if (string.Equals(property.Name, name, StringComparison.OrdinalIgnoreCase)) return property.Value;
        }
        return null;
    }

    static string Copy(string image, string directory, string stamp)
    {
        var fileName = stamp + "_" + Path.GetFileName(image);
        File.Copy(image, Path.Combine(directory, fileName), true);
        return fileName;
    }

    static async Task SendAsync(NetworkStream stream, object answer)
    {
        var message = JsonSerializer.Serialize(answer);
        Console.WriteLine("TwainScanServer answer: " + message);
        var data = Encoding.UTF8.GetBytes(message);
        var frame = new byte[data.Length + 5];
        frame[0] = 1;
        BinaryPrimitives.WriteInt32LittleEndian(frame.AsSpan(1), data.Length);
        data.CopyTo(frame, 5);
        await stream.WriteAsync(frame);
    }

    static async Task<bool> ReadFullAsync(NetworkStream stream, byte[] buffer)
    {
        var read = 0;
        while (read < buffer.Length)
        {
            var count = await stream.ReadAsync(buffer.AsMemory(read));
            if (count == 0) return false;
            read += count;
        }
        return true;
    }
}
