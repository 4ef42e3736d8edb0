/*
 * Builds a CMS failure message from an HTTP status code and the given text.
 */
using System.Net;

namespace MelviTec.Infrastructure.Extensions;

public static class  StringExtensions
{
    public static string ToInterpolatedResponse(this string str, HttpStatusCode statusCode)
    {
        return $"Request to CMS failed with status {statusCode}: {str}";
    }
}
