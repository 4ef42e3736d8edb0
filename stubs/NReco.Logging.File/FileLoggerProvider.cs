// A stand-in for NReco.Logging.File (not served): a logger provider that appends each entry as a
// line to the given file, rolling to numbered files at the size limit.
using Microsoft.Extensions.Logging;

namespace NReco.Logging.File;

public class FileLoggerOptions
{
    public bool Append { get; set; } = true;

    public long FileSizeLimitBytes { get; set; }

    public int MaxRollingFiles { get; set; }

    public LogLevel MinLevel { get; set; } = LogLevel.Trace;
}

public class FileLoggerProvider : ILoggerProvider
{
    private readonly string path;
    private readonly FileLoggerOptions options;
    private readonly object writeLock = new();
    private StreamWriter writer;
    private int rollingFile;

    public FileLoggerProvider(string path, FileLoggerOptions options)
    {
        this.path = path;
        this.options = options;
        writer = Open(path, options.Append);
    }

    public ILogger CreateLogger(string categoryName) => new FileLogger(this, categoryName);

    public void Dispose()
    {
        lock (writeLock)
            writer.Dispose();
    }

    private static StreamWriter Open(string file, bool append) => new(file, append) { AutoFlush = true };

    /// <summary>
    /// Past FileSizeLimitBytes the next file is name.N.ext, N counting up to MaxRollingFiles and then
    /// starting again at the base name.
    /// </summary>
    private void Write(string line)
    {
        lock (writeLock)
        {
            if (options.FileSizeLimitBytes > 0 && writer.BaseStream.Length >= options.FileSizeLimitBytes)
            {
                writer.Dispose();
                rollingFile = options.MaxRollingFiles > 0 ? (rollingFile + 1) % options.MaxRollingFiles : rollingFile + 1;
                var file = rollingFile == 0 ? path : Path.ChangeExtension(path, $"{rollingFile}{Path.GetExtension(path)}");
                writer = Open(file, false);
            }
            writer.WriteLine(line);
        }
    }

    private class FileLogger(FileLoggerProvider provider, string categoryName) : ILogger
    {
        public IDisposable BeginScope<TState>(TState state) where TState : notnull => null;

        public bool IsEnabled(LogLevel logLevel) => logLevel != LogLevel.None && logLevel >= provider.options.MinLevel;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            if (!IsEnabled(logLevel))
                return;
            var line = $"{DateTime.Now:yyyy-MM-ddTHH:mm:ss.fff}\t{logLevel}\t[{categoryName}]\t{formatter(state, exception)}";
            provider.Write(exception == null ? line : line + Environment.NewLine + exception);
        }
    }
}
