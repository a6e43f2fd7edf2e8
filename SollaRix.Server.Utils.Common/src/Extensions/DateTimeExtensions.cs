/*
 * Formats optional dates as "yyyy-MM-dd HH:mm:ss" in their own offset or kind, without conversion,
 * and gives "-" when there is no value.
 */
using SollaRix.Server.Utils.Common.Json;

namespace SollaRix.Server.Utils.Common.Extensions;

public static class DateTimeExtensions
{
    
    public static string ToHumanDateTime(this DateTimeOffset? date)
    {
        return date.HasValue ? date.Value.ToString("yyyy-MM-dd HH:mm:ss") : "-";
    }
    
    public static string ToHumanDateTime(this DateTime? date)
    {
        return date.HasValue ? date.Value.ToString("yyyy-MM-dd HH:mm:ss") : "-";
    }

}
