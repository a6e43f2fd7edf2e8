/*
 * Turns chart series colors into comparable line visuals keyed by hex color code, and picks stroke
 * dash arrays from a line type and a count of color occurrences.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Utils.Common.Extensions;

namespace SollaRix.Server.Domain.Measurements.Contract.LineVisuals;

public static class LineVisualExtensions
{
    public static ComparableLineVisual ToLineVisual(this UpdateChartSeriesDto color)
    {
        // A series with no style or no line color gets a visual with an empty color code.
        return new ComparableLineVisual(color.Style?.LineColor?.ToHexColorCode() ?? "");
    }
    
    public static ComparableLineVisual ToLineVisual(this ChartSeriesDto color)
    {
        return new ComparableLineVisual(color.Style?.LineColor?.ToHexColorCode() ?? "");
    }

    public static ComparableLineVisual ToLineVisual(this ChartSeriesColorDto color)
    {
        return new ComparableLineVisual(color.ToHexColorCode());
    }
}

public class StrokeHelper
{
    public static int[] GetStrokeDash(int colorOccurrences)
    {
        // The pattern cycles every six occurrences, so 7 gives [10, 5] and multiples of 6 give
        // null. A negative count gives a negative remainder and falls to [1, 0].
        return (colorOccurrences % 6) switch
        {
            0 => null!,
            1 => [10, 5],
            2 => [6, 6],
            3 => [10, 3, 2, 3],
            4 => [6, 10],
            5 => [4, 3, 4, 3, 1, 3],
            _ => [1, 0]
        };
    }

    public static int[] GetStrokeDash(ChartSeriesLineTypeDto? lineType, int colorOccurrences)
    {
        // Only Dashed uses the rotating pattern, with its null turned into an empty array.
        return lineType switch
        {
            ChartSeriesLineTypeDto.Dashed => GetStrokeDash(colorOccurrences) ?? [],
            ChartSeriesLineTypeDto._16_5or5_16 => [5, 5],
            _ => []
        };
    }
}
