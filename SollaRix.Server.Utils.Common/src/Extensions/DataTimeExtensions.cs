/*
 * Converts a DateTimeOffset to Unix seconds with a millisecond fraction, so 1500 ms gives 1.5.
 */
using System;

namespace SollaRix.Server.Utils.Common.Extensions;

public static class DataTimeExtensions
{
    public static decimal ToUnixTimeSecondsWithMilliseconds(this DateTimeOffset dateTime)
    {
        var ms = dateTime.ToUnixTimeMilliseconds();
        return (decimal)ms / 1000.0m;
    }
}
