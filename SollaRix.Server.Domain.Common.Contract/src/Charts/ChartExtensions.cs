/*
 * Turns a series field into a label, but only for database fields: it copies their unit and name
 * and leaves Format empty.
 */
namespace SollaRix.Server.Domain.Common.Contract.Charts;
public static class ChartExtensions
{
    public static ChartSeriesLabelDto? ToLabel(this IChartSeriesFieldDto field)
    {
        if (field is ChartSeriesDatabaseFieldDto dbField)
            return new ChartSeriesLabelDto { Unit = dbField.Unit, Field = dbField.Name, Format = "" };

        // Any other field type gets no label.
        return null;
    }
}
