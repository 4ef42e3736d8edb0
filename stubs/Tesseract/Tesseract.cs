// A stand-in for the Tesseract .NET wrapper (not served): the members the OCR code calls, handing the
// recognition to Debian's `tesseract` command (package tesseract-ocr).
using System.Diagnostics;

namespace Tesseract;

public enum EngineMode { TesseractOnly, LstmOnly, TesseractAndLstm, Default }

public enum PageSegMode { Auto = 3, SingleBlock = 6, SparseText = 11 }

public enum PageIteratorLevel { Block, Para, TextLine, Word, Symbol }

/// <summary>An image held as the bytes of an image file.</summary>
public class Pix : IDisposable
{
    internal byte[] Bytes { get; }

    private Pix(byte[] bytes) => Bytes = bytes;

    public static Pix LoadFromMemory(byte[] bytes) => new(bytes);

    public void Dispose() { }
}

public class TesseractEngine : IDisposable
{
    private readonly string datapath;
    private readonly string language;

    public TesseractEngine(string datapath, string language, EngineMode engineMode)
    {
        this.datapath = datapath;
        this.language = language;
    }

    /// <summary>Runs the tesseract command on the image; the page holds the text it printed.</summary>
    public Page Process(Pix image, PageSegMode pageSegMode)
    {
        var file = Path.GetTempFileName();
        File.WriteAllBytes(file, image.Bytes);
        try
        {
            var start = new ProcessStartInfo("tesseract") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var argument in new[] { file, "stdout", "--tessdata-dir", datapath, "-l", language, "--psm", ((int)pageSegMode).ToString() })
                start.ArgumentList.Add(argument);
            using var process = System.Diagnostics.Process.Start(start)!;
            var text = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return new Page(text);
        }
        finally
        {
            File.Delete(file);
        }
    }

    public void Dispose() { }
}

public class Page : IDisposable
{
    private readonly string text;

    internal Page(string text) => this.text = text;

    public string GetText() => text;

    public ResultIterator GetIterator() => new(text);

    public void Dispose() { }
}

/// <summary>
/// Walks the printed text: blocks and paragraphs are parts split by blank lines, text lines are
/// the non-blank lines.
/// </summary>
public class ResultIterator : IDisposable
{
    private readonly string[][] paragraphs;
    private int paragraph;
    private int line;

    internal ResultIterator(string text)
    {
        paragraphs = text.Replace("\r", "").Split("\n\n", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(part => part.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            .Where(lines => lines.Length > 0).ToArray();
    }

    public void Begin() => paragraph = line = 0;

    public string GetText(PageIteratorLevel level)
    {
        if (paragraph >= paragraphs.Length)
            return null;
        return level == PageIteratorLevel.TextLine ? paragraphs[paragraph][line] + "\n" : string.Join("\n", paragraphs[paragraph]) + "\n";
    }

    public bool Next(PageIteratorLevel level)
    {
        if (level == PageIteratorLevel.TextLine && paragraph < paragraphs.Length && line + 1 < paragraphs[paragraph].Length)
        {
            line++;
            return true;
        }
        if (level == PageIteratorLevel.TextLine || paragraph >= paragraphs.Length)
            return false;
        paragraph++;
        line = 0;
        return paragraph < paragraphs.Length;
    }

    /// <summary>Moves on at the given level, but not out of the enclosing element.</summary>
    public bool Next(PageIteratorLevel level, PageIteratorLevel element)
    {
        if (element == PageIteratorLevel.TextLine)
            return Next(PageIteratorLevel.TextLine);
        // A paragraph is a whole block here, so there is no next paragraph inside the same block,
        // nor a next block inside a paragraph.
        return false;
    }

    public void Dispose() { }
}
