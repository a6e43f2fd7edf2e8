using SollaRix.Server.Domain.Common.Contract.Charts;

namespace SollaRix.Server.WebUi.Domains.DataViews.Filters;

/// <summary>
/// The filter dialog's Equal and LessEqual ranges in the contract's absolute form, which the server's stream and
/// templates take: Equal v is the range v..v, LessEqual bounds are absolute bounds.
/// </summary>
public static class ChartFilterExtensions
{
	public static ChartSettingsFilterDto ForServer(this ChartSettingsFilterDto filter)
		=> filter with { Filters = filter.Filters.ForServer() };

	public static ChartSeriesValueFilterDto[] ForServer(this ChartSeriesValueFilterDto[] filters)
		=> [.. filters.Select(f => f with { Ranges = [.. f.Ranges.Select(ForServer)] })];

	private static ChartSeriesValueFilterRangeDto ForServer(ChartSeriesValueFilterRangeDto range)
		=> range.FilterTypeFrom == ChartSeriesValueFilterTypeDto.Equal
			? new(ChartSeriesValueFilterTypeDto.Absolut, range.FieldValueFrom, ChartSeriesValueFilterTypeDto.Absolut, range.FieldValueFrom)
			: new(Absolute(range.FilterTypeFrom), range.FieldValueFrom, Absolute(range.FilterTypeTo), range.FieldValueTo);

	private static ChartSeriesValueFilterTypeDto? Absolute(ChartSeriesValueFilterTypeDto? type)
		=> type is ChartSeriesValueFilterTypeDto.LessEqual or ChartSeriesValueFilterTypeDto.Equal ? ChartSeriesValueFilterTypeDto.Absolut : type;
}
