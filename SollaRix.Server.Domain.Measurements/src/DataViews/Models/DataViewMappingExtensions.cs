/*
 * Builds resolved slots first and maps charts afterwards, so chart mapping sees the colours and
 * dash patterns chosen for each slot. The two series helpers change the chart series arrays of the
 * DTO they are given and return that same DTO, so callers can chain them after ToDto.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Charts;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Domain.Measurements.Contract.LineVisuals;
using SollaRix.Server.Domain.Measurements.Models;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Domain.Measurements.DataViews.Models;

/// <summary>
/// Maps data views and their slots between the stored model and the DTOs the client reads.
/// </summary>
public static class DataViewMappingExtensions
{
    /// <summary>
    /// LimitSeriesPerChart enforces this cap; a chart with 130 series keeps its first 100 in their
    /// existing order.
    /// </summary>
    public const int MaxSeriesPerChart = 100;

    /// <summary>
    /// Resolves each slot against its loaded run, test cell and outputs; slots whose run was not
    /// loaded are left out of ResolvedSlots. Charts are resolved against the first resolved slot.
    /// </summary>
    public static DataViewDto ToDto(this DataView dataView, ScriptExecution[] scriptExecutions,
        ScriptExecutionOutput[] outputs, ScriptExecutionTestCell[] testCells)
    {
        var resolvedSlots = new List<ResolvedDataViewSlotDto>();
        foreach (var slot in dataView.Slots)
        {
            // The test cell is matched on the run's id, not on a separate test cell id. A slot
            // missing either its run or its test cell is skipped, so ResolvedSlots can be shorter
            // than Slots.
            var execution = scriptExecutions.FirstOrDefault(i => i.Id == slot.ScriptExecution.ScriptExecutionId);
            var testCell = testCells.FirstOrDefault(i => i.Id == slot.ScriptExecution.ScriptExecutionId);
            if (execution is null || testCell is null)
            {
                continue;
            }

            // Slots of the same colour count up, so each gets its own dash pattern.
            var color = slot.Style?.LineColor.ToDto() ?? ChartLineColorConstants.Black;
            // The count covers only the slots added before this one and compares colours by hex
            // code. Three black slots therefore get 0, 1 and 2, and each index is passed to the
            // stroke helper. A null result from the helper becomes an empty dash array.
            var sameColorCount = resolvedSlots.Count(i => i.ResolvedStyle.LineColor.ToHexColorCode() == color.ToHexColorCode());
            resolvedSlots.Add(new ResolvedDataViewSlotDto
            {
                SlotId = slot.SlotId,
                Name = slot.Name,
                ScriptExecution = execution.ToDto(testCell, [dataView], []),
                Outputs = outputs.Where(i => i.ScriptExecutionId == execution.Id).Select(i => i.ToDto()).ToArray(),
                Style = slot.Style.ToDto() ?? new ChartSeriesStyleDto(),
                ResolvedStyle = new ResolvedChartSeriesStyleDto
                {
                    LineType = slot.Style?.LineType?.ToDto() ?? ChartSeriesLineTypeDto.Auto,
                    MarkerType = slot.Style?.MarkerType?.ToDto() ?? ChartSeriesMarkerTypeDto.Point,
                    AutoMarker = slot.Style?.AutoMarker ?? true,
                    LineColor = color,
                    LineTypeDashArray = StrokeHelper.GetStrokeDash(sameColorCount) ?? []
                },
                ResolvedSameColorCountForLineStroke = sameColorCount
            });
        }

        // The same array fills ResolvedSlots and is passed to chart mapping, so charts see exactly
        // the slots that resolved.
        var slots = resolvedSlots.ToArray();
        // Slots lists every stored slot, resolved or not. Charts is empty when no slot resolved,
        // because chart mapping needs slots[0].
        return new DataViewDto
        {
            Id = dataView.Id,
            Type = dataView.Type.ToDto(),
            Name = dataView.Name,
            Description = dataView.Description,
            Slots = dataView.Slots.Select(i => i.ToDto()).ToArray(),
            ResolvedSlots = slots,
            Charts = slots.Length == 0
                ? []
                : dataView.Charts.OrderBy(i => i.Position).Select(i => i.ToDto(dataView, slots[0], slots)).ToArray(),
            InitialGlobalFilter = dataView.InitialGlobalFilter?.ToDto(),
            TemplateAppliedOn = dataView.TemplateAppliedOn
        };
    }

    /// <summary>
    /// A slot whose style maps to null gets an empty style DTO, so the client always receives a
    /// style object.
    /// </summary>
    public static DataViewSlotDto ToDto(this DataViewSlot slot) => new()
    {
        ScriptExecution = new ScriptExecutionReferenceDto(
            slot.ScriptExecution.ScriptExecutionId,
            slot.ScriptExecution.Experiment.ToDto(),
            slot.ScriptExecution.Script.ToDto(),
            slot.ScriptExecution.TestCell.ToSmallDto()),
        SlotId = slot.SlotId,
        Name = slot.Name,
        Style = slot.Style.ToDto() ?? new ChartSeriesStyleDto()
    };

    /// <summary>
    /// A slot sent without an id gets a new one.
    /// </summary>
    public static DataViewSlot ToModel(this DataViewSlotDto slot, ScriptExecution execution) => new()
    {
        SlotId = slot.SlotId == Guid.Empty ? Guid.NewGuid() : slot.SlotId,
        Name = slot.Name,
        ScriptExecution = execution.ToReference(),
        Style = slot.Style.ToModel()
    };

    /// <summary>
    /// Keeps the first MaxSeriesPerChart series of each chart.
    /// </summary>
    public static DataViewDto LimitSeriesPerChart(this DataViewDto dataView, ILogger logger)
    {
        // The filter reads chart.Series.Length before the body replaces that array, and the loop
        // iterates the charts rather than the series, so the replacement is safe inside the loop.
        foreach (var chart in dataView.Charts.Where(i => i.Series.Length > MaxSeriesPerChart))
        {
            logger.LogWarning("Chart {ChartId} of data view {DataViewId} has {Count} series; only the first {Max} are shown",
                chart.Id, dataView.Id, chart.Series.Length, MaxSeriesPerChart);
            chart.Series = chart.Series.Take(MaxSeriesPerChart).ToArray();
        }

        return dataView;
    }

    /// <summary>
    /// Drops a series that repeats an earlier one of the same chart: same slot, file and fields.
    /// </summary>
    public static DataViewDto MakeSeriesUniquePerChart(this DataViewDto dataView, ILogger logger)
    {
        foreach (var chart in dataView.Charts)
        {
            // DistinctBy keeps the first occurrence and preserves order. Two series that differ
            // only in style still share a key, so the later one is dropped.
            var unique = chart.Series
                .DistinctBy(i => (i.SourceSlotId, i.SourceFileName, i.XField, i.YField))
                .ToArray();
            // The array is replaced only when something was removed. One warning is logged per
            // chart with the number dropped; five series with two repeats logs a count of 2.
            if (unique.Length != chart.Series.Length)
            {
                logger.LogWarning("Chart {ChartId} of data view {DataViewId} repeats {Count} series; the repeats are left out",
                    chart.Id, dataView.Id, chart.Series.Length - unique.Length);
                chart.Series = unique;
            }
        }

        return dataView;
    }
}
