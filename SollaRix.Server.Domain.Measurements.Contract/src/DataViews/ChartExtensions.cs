/*
 * Builds display names for chart series and chart titles from a series' Y field, its source slot
 * and the data view, and offers first-match lookups for slots, source files and output fields.
 * Each public naming method counts the distinct Y fields in the chart or takes that count from the
 * caller. A private dispatcher then finds the slot and branches on whether the Y field is a
 * database field or a formula. Series names look slots up in ResolvedSlots, while title names look
 * them up in Slots.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Utils.Common.Extensions;

namespace SollaRix.Server.Domain.Measurements.Contract.DataViews;

public static class ChartExtensions
{
    public static string GetDefaultSeriesName(this UpdateChartSeriesDto dto, UpdateChartSettingsDto chart,
        DataViewDto dataView)
    {
        // An update series with no Y field or no source slot gets an empty name instead of a
        // derived one.
        if (dto.YField == null || dto.SourceSlotId == null)
        {
            return "";
        }
        
        // Counts distinct Y fields across all series, so three series that share one field give 1,
        // and the slot name alone then tells them apart.
        var groupedFieldCountInChart = chart.Series.GroupBy(i => i.YField).Count();
        
        return GetDefaultSeriesName(dto.YField, groupedFieldCountInChart, dataView, dto.SourceSlotId.Value) ?? "";
    }
    
    public static string GetSeriesName(this ChartSeriesDto dto, ChartSettingsDto chart,
        DataViewDto dataView)
    {
        // Slot-to-slot views keep the series' own name, passed through OrIfNullOrWhiteSpace with
        // the Y field's label suggestion, and use "-" if that gives null. Other views ignore
        // dto.Name and derive the name.
        if (dataView.Type == DataViewTypeDto.SlotToSlot)
        {
            return dto.Name.OrIfNullOrWhiteSpace(dto.YField.LabelSuggestion) ?? "-";
        }
        
        var groupedFieldCountInChart = chart.Series.GroupBy(i => i.YField).Count();
        
        return GetDefaultSeriesName(dto.YField, groupedFieldCountInChart, dataView, dto.SourceSlotId) ?? "";
    }

    public static string GetDefaultSeriesName(this ChartSeriesDto dto, ChartSettingsDto chart, DataViewDto dataView)
    {
        var groupedFieldCountInChart = chart.Series.GroupBy(i => i.YField).Count();
        
        return GetDefaultSeriesName(dto.YField, groupedFieldCountInChart, dataView, dto.SourceSlotId);
    }

    /// <summary>
    /// Unlike the series-name methods, this one takes the distinct Y field count from the caller
    /// instead of computing it from the chart.
    /// </summary>
    public static string GetDefaultTitleSeriesName(this ChartSeriesDto dto, ChartSettingsDto chart, DataViewDto dataView, int groupedFieldCountInChart)
    {
        return GetDefaultTitleSeriesName(dto.YField, groupedFieldCountInChart, dataView, dto.SourceSlotId);
    }

    private static string GetDefaultTitleSeriesName(IChartSeriesFieldDto yfield, int groupedFieldCountInChart, DataViewDto dataView, Guid? slotId)
    {
        // Title names search Slots, not ResolvedSlots. A slot id that matches no slot leaves this
        // null, and only the field or formula name is returned.
        var analyseSlotDto = dataView.Slots.FirstOrDefault(i => i.SlotId == slotId);
        
        switch (yfield)
        {
            case ChartSeriesDatabaseFieldDto i:
                return GetDefaultTitleSeriesName(groupedFieldCountInChart, dataView, i, analyseSlotDto);
            case ChartSeriesFormulaFieldDto i:
                return GetDefaultTitleSeriesName(groupedFieldCountInChart, dataView, i, analyseSlotDto);
            // A null Y field, or any field type other than these two, ends up here.
            default:
                return "Y not selected";
        }
    }

    private static string GetDefaultSeriesName(IChartSeriesFieldDto yfield, int groupedFieldCountInChart, DataViewDto dataView, Guid? slotId)
    {
        // Series names look the slot up in ResolvedSlots, whose Name is used in the branches
        // below.
        var analyseSlotDto = dataView.ResolvedSlots.FirstOrDefault(i => i.SlotId == slotId);
        
        switch (yfield)
        {
            case ChartSeriesDatabaseFieldDto i:
                return GetDefaultSeriesName(groupedFieldCountInChart, dataView, i, analyseSlotDto);
            case ChartSeriesFormulaFieldDto i:
                return GetDefaultSeriesName(groupedFieldCountInChart, dataView, i, analyseSlotDto);
            default:
                return "Y not selected";
        }
    }

    private static string GetDefaultTitleSeriesName(int groupedFieldCountInChart, DataViewDto dataView,
        ChartSeriesFormulaFieldDto formula, DataViewSlotDto? analyseSlotDto)
    {
        var formulaName = formula.Formula.OrIfNullOrWhiteSpace("Y Formula is missing");
        
        if (analyseSlotDto == null)
        {
            return formulaName ?? "";
        }
        
        if (dataView.Type == DataViewTypeDto.SlotToSlot)
        {
            return formulaName ?? "";
        }
        
        // Unlike the series variant, a single distinct Y field keeps the formula name here instead
        // of switching to the slot name.
        if (groupedFieldCountInChart == 1)
        {
            return formulaName ?? "";
        }
        
        return (formulaName + " - " + analyseSlotDto.Name);
    }
    
    private static string GetDefaultSeriesName(int groupedFieldCountInChart, DataViewDto dataView,
        ChartSeriesFormulaFieldDto formula, ResolvedDataViewSlotDto? analyseSlotDto)
    {
        var formulaName = formula.Formula.OrIfNullOrWhiteSpace("Y Formula is missing");
        
        if (analyseSlotDto == null)
        {
            return formulaName ?? "";
        }
        
        if (dataView.Type == DataViewTypeDto.SlotToSlot)
        {
            return formulaName ?? "";
        }
        
        // With one distinct Y field, the slot name alone becomes the series name. For example,
        // formula "a*b" over slots A and B gives "A" and "B", but with two distinct fields it
        // gives "a*b - A".
        if (groupedFieldCountInChart == 1)
        {
            return analyseSlotDto.Name ?? "";
        }
        
        return (formulaName + " - " + analyseSlotDto.Name);
    }
    
    private static string GetDefaultTitleSeriesName(int groupedFieldCountInChart, DataViewDto dataView,
        ChartSeriesDatabaseFieldDto field, DataViewSlotDto? analyseSlotDto)
    {
        var fieldName = field.Name.OrIfNullOrWhiteSpace("Y not yet selected");
        
        if (analyseSlotDto == null)
        {
            return fieldName ?? "";
        }
        
        if (dataView.Type == DataViewTypeDto.SlotToSlot)
        {
            return fieldName ?? "";
        }
        
        if (groupedFieldCountInChart == 1)
        {
            return fieldName ?? "";
        }
        
        return (fieldName + " - " + analyseSlotDto.Name);
    }
    
    private static string GetDefaultSeriesName(int groupedFieldCountInChart, DataViewDto dataView,
        ChartSeriesDatabaseFieldDto field, ResolvedDataViewSlotDto? analyseSlotDto)
    {
        var fieldName = field.Name.OrIfNullOrWhiteSpace("Y not yet selected");
        
        if (analyseSlotDto == null)
        {
            return fieldName ?? "";
        }
        
        if (dataView.Type == DataViewTypeDto.SlotToSlot)
        {
            return fieldName ?? "";
        }
        
        // Database fields follow the same rule. Field "Temp" on slot "North" gives "North" when it
        // is the chart's only Y field, and "Temp - North" otherwise.
        if (groupedFieldCountInChart == 1)
        {
            return analyseSlotDto.Name ?? "";
        }
        
        return (fieldName + " - " + analyseSlotDto.Name);
    }

    /// <summary>
    /// Returns the first slot whose id equals slotId, or null when none does. With duplicate ids,
    /// the earliest entry wins.
    /// </summary>
    public static ResolvedDataViewSlotDto? GetForSlot(this ResolvedDataViewSlotDto[] slots, Guid? slotId)
    {
        return slots.FirstOrDefault(i => i.SlotId == slotId);
    }

    /// <summary>
    /// File names are compared with ordinal, case-sensitive string equality, and no match gives
    /// null.
    /// </summary>
    public static ChartSourceFileDto? GetForFile(this ChartSourceFileDto[] files, string fileName)
    {
        return files.FirstOrDefault(i => i.FileName == fileName);
    }

    public static OutputFieldDto? GetForField(this OutputFieldDto[] fields, string fieldName)
    {
        return fields.FirstOrDefault(i => i.Name == fieldName);
    }
}
