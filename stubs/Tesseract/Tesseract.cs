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

    /// <summary>
    /// Runs the tesseract command on the image; the page holds the lines it found, with the block and
    /// paragraph each belongs to (its tsv output).
    /// </summary>
    public Page Process(Pix image, PageSegMode pageSegMode)
    {
        var file = Path.GetTempFileName();
        File.WriteAllBytes(file, image.Bytes);
        try
        {
            var start = new ProcessStartInfo("tesseract") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var argument in new[] { file, "stdout", "--tessdata-dir", datapath, "-l", language, "--psm", ((int)pageSegMode).ToString(), "tsv" })
                start.ArgumentList.Add(argument);
            using var process = System.Diagnostics.Process.Start(start)!;
            var tsv = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            // Columns: level, page, block, paragraph, line, word, left, top, width, height, confidence, text;
            // level 5 rows are the words.
            var lines = tsv.Split('\n').Select(row => row.Split('\t')).Where(cells => cells.Length == 12 && cells[0] == "5")
                .GroupBy(cells => (Block: int.Parse(cells[2]), Para: int.Parse(cells[3]), Line: int.Parse(cells[4])))
                .Select(words => new TextLine(words.Key.Block, words.Key.Para, string.Join(" ", words.Select(cells => cells[11]))))
                .ToArray();
            return new Page(lines);
        }
        finally
        {
            File.Delete(file);
        }
    }

    public void Dispose() { }
}

internal record TextLine(int Block, int Para, string Text);

public class Page : IDisposable
{
    private readonly TextLine[] lines;

    internal Page(TextLine[] lines) => this.lines = lines;

    /// <summary>The lines, each ending with a newline, and a blank line after each paragraph.</summary>
    public string GetText() => string.Concat(lines.Select((line, i) => line.Text + "\n" + (i + 1 == lines.Length || lines[i + 1].Para != line.Para || lines[i + 1].Block != line.Block ? "\n" : "")));

    public ResultIterator GetIterator() => new(lines);

    public void Dispose() { }
}

/// <summary>
/// Walks the page's lines in reading order; a block holds paragraphs, a paragraph holds lines.
/// </summary>
public class ResultIterator : IDisposable
{
    private readonly TextLine[] lines;
    private int position;

    internal ResultIterator(TextLine[] lines) => this.lines = lines;

    public void Begin() => position = 0;

    /// <summary>The text of the element at the given level that holds the current line; null past the end.</summary>
    public string GetText(PageIteratorLevel level)
    {
        if (position >= lines.Length)
            return null;
        return string.Concat(lines.Where((line, i) => SameElement(level, position, i)).Select(line => line.Text + "\n"));
    }

    /// <summary>Moves to the start of the next element at the given level; false at the end of the page.</summary>
    public bool Next(PageIteratorLevel level)
    {
        var current = position;
        while (position < lines.Length && SameElement(level, current, position))
            position++;
        return position < lines.Length;
    }

    /// <summary>Moves to the next element, unless the current one is the last of its enclosing level.</summary>
    public bool Next(PageIteratorLevel level, PageIteratorLevel element)
    {
        var next = position;
        while (next < lines.Length && SameElement(element, position, next))
            next++;
        return next < lines.Length && SameElement(level, position, next) && Next(element);
    }

    private bool SameElement(PageIteratorLevel level, int first, int second) =>
        level == PageIteratorLevel.Block ? lines[first].Block == lines[second].Block
        : level == PageIteratorLevel.Para ? lines[first].Block == lines[second].Block && lines[first].Para == lines[second].Para
        : first == second;

    public void Dispose() { }
}
