/*
 * Maps a LogLevel to a short upper-case label. Error becomes FAIL, and any value not listed, such
 * as LogLevel.None, falls back to its upper-cased name, here NONE.
 */
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using System;

namespace MelriNo.Extensions
{
    internal static class StructureExtensions
    {
        internal static string ToShortDescription(this LogLevel logLevel)
        {
            switch (logLevel)
            {
                case LogLevel.Trace:
                    return "TRCE";
                case LogLevel.Debug:
                    return "DBUG";
                case LogLevel.Information:
                    return "INFO";
                case LogLevel.Warning:
                    return "WARN";
                case LogLevel.Error:
                    return "FAIL";
                case LogLevel.Critical:
                    return "CRIT";
                default:
                    return logLevel.ToString().ToUpper();
            }
        }
    }
}
