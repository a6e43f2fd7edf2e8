/*
 * Builds a chart series label from an output field by copying its name and unit and leaving the
 * format empty.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract;

namespace SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions.Selections;

public static class LabelExtension
{
	public static ChartSeriesLabelDto ToLabelDto(this OutputFieldDto field)
	{
		return new ChartSeriesLabelDto
		{
			Field = field.Name,
			Format = "",
			Unit = field.Unit,
		};
	}
}
