using System.Globalization;
using MelviTec.Domain.Entities;

namespace MelviTec.Services.Extensions;

public static class PosMessageExtensions
{
    /// <summary>
    /// The terminal's transaction date (day, month, year: "ddMMyy") and time ("HHmmss") as one
    /// value; null when the message, the date or the time is missing or not in that form.
    /// </summary>
    public static DateTime? ToFormatedDateTime(this PosMessage? posMessage)
    {
        var date = posMessage?.TlvObject?.TransactionDate;
        var time = posMessage?.TlvObject?.TransactionTime;

        return DateTime.TryParseExact(date + time, "ddMMyyHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateTime)
            ? dateTime
            : null;
    }
}
