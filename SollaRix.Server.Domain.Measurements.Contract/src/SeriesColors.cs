/*
 * Chooses a default chart line color from the digits in a series field name, and checks whether a
 * color is one of the colors that this choice can produce.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;

namespace SollaRix.Server.Domain.Measurements.Contract;

public class SeriesColors
{
    public static ChartSeriesColorDto GetSeriesColor(string fieldName)
    {
        // The "12" test must come before the "1" and "2" tests, because any name containing "12"
        // also contains "1"; for example, "U12" is black, "U1" is red and "U2" is blue.
        if (fieldName.Contains("12"))
        {
            return ChartLineColorConstants.Black;
        }

        if (fieldName.Contains("1"))
        {
            return ChartLineColorConstants.Red;
        }

        if (fieldName.Contains("2"))
        {
            return ChartLineColorConstants.Blue;
        }

        // A name with none of these digits falls back to black, the same color that "12" gets.
        return ChartLineColorConstants.Black;
    }

    public static bool IsOneOfTheAutoColors(ChartSeriesColorDto lineColor)
    {
        return lineColor == ChartLineColorConstants.Black ||
            lineColor == ChartLineColorConstants.Red ||
            lineColor == ChartLineColorConstants.Blue;
    }
}
