/*
 * Checks two chart filter rules. ElChart.PassesFilter keeps a line when its field value falls in
 * any range of the filter, and ForServer rewrites every range into Absolut bounds.
 * DataViewPageChartsArea.MergeFilters puts the enabled global filter's fields before the enabled
 * local filter's, and gives null when neither applies.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.WebUi.Domains.DataViews;
using SollaRix.Server.WebUi.Domains.DataViews.Filters;
using SollaRix.Server.WebUi.Domains.ScriptExecutions.Charts;

namespace SollaRix.Server.Tests.WebUi;

/// <summary>
/// The chart filters of a data view page: the ranges the filter dialog writes (Equal, LessEqual) select lines in the
/// chart and reach the server's stream as the absolute ranges it knows; the page's global and local filters apply together.
/// </summary>
public class ChartFilterRulesTests
{
    /// <summary>
    /// Builds a filter on the "cycle" field, the key under which each test line stores its cycle
    /// number.
    /// </summary>
    private static ChartSeriesValueFilterDto Cycle(params ChartSeriesValueFilterRangeDto[] ranges) => new("cycle", ranges);

    private static ChartSettingsFilterDto Filter(bool enabled, params ChartSeriesValueFilterDto[] filters) => new(enabled, filters);

    [Fact]
    public void The_dialogs_equal_and_range_rows_select_lines_and_reach_the_server_as_absolute_ranges()
    {
        // An Equal row uses only its first value (2); a LessEqual pair keeps the closed range 5 to
        // 6. Of cycles 0 to 7, only 2, 5 and 6 pass.
        var filter = Filter(true, Cycle(
            new(ChartSeriesValueFilterTypeDto.Equal, 2, null, null),
            new(ChartSeriesValueFilterTypeDto.LessEqual, 5, ChartSeriesValueFilterTypeDto.LessEqual, 6)));
        // The cycle number is also passed as the line number, so the kept line numbers equal the
        // passing cycles.
        var lines = Enumerable.Range(0, 8)
            .Select(cycle => new ScriptExecutionOutputLineDto(new() { ["cycle"] = cycle.ToString() }, cycle, true)).ToList();

        var kept = lines.Where(line => ElChart.PassesFilter(line, filter, lines)).Select(line => line.LineNumber);

        Assert.Equal([2L, 5L, 6L], kept);
        // The Equal row of value 2 becomes the Absolut range 2 to 2, and the LessEqual pair keeps
        // its bounds 5 and 6 as Absolut.
        Assert.Equal([
                new ChartSeriesValueFilterRangeDto(ChartSeriesValueFilterTypeDto.Absolut, 2, ChartSeriesValueFilterTypeDto.Absolut, 2),
                new ChartSeriesValueFilterRangeDto(ChartSeriesValueFilterTypeDto.Absolut, 5, ChartSeriesValueFilterTypeDto.Absolut, 6)],
            filter.ForServer().Filters.Single().Ranges);
    }

    [Fact]
    public void A_charts_filter_is_the_enabled_global_and_local_filters_together_or_none()
    {
        var global = Filter(true, Cycle(new ChartSeriesValueFilterRangeDto(ChartSeriesValueFilterTypeDto.Equal, 1, null, null)));
        var local = Filter(true, new ChartSeriesValueFilterDto("t", [new ChartSeriesValueFilterRangeDto(ChartSeriesValueFilterTypeDto.LessEqual, 0, ChartSeriesValueFilterTypeDto.LessEqual, 10)]));

        var merged = DataViewPageChartsArea.MergeFilters(global, local);

        Assert.True(merged!.IsEnabled);
        Assert.Equal(["cycle", "t"], merged.Filters.Select(f => f.FieldName));
        // A disabled global filter drops out and leaves only the local field. With no global
        // filter and a disabled local one, the result is null.
        Assert.Equal(["t"], DataViewPageChartsArea.MergeFilters(global with { IsEnabled = false }, local)!.Filters.Select(f => f.FieldName));
        Assert.Null(DataViewPageChartsArea.MergeFilters(null, local with { IsEnabled = false }));
    }
}
