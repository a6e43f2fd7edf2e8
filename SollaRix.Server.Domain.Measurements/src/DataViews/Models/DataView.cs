/*
 * A record entity for a data view, holding its slots, chart settings, required type and name,
 * description, creation and template-applied times, and initial global filter.
 */
using System;
using SollaRix.Server.Domain.Measurements.Charts.Models;
using SollaRix.Server.Utils.Common.Domains;

namespace SollaRix.Server.Domain.Measurements.DataViews.Models;

public record DataView : BaseEntity
{
    public DataViewSlot[] Slots { get; set; }
    
    public ChartSettings[] Charts { get; set; }
    
    public required DataViewType Type { get; init; }
    
    public required string Name { get; init; }
    
    public string Description { get; init; }
    
    public DateTimeOffset CreatedOn { get; set; }
    
    public DateTimeOffset TemplateAppliedOn { get; set; }
    public  ChartSettingsFilter InitialGlobalFilter { get; set; }

    /// <summary>
    /// Sets both arrays and the description to empty values and both dates to
    /// DateTimeOffset.MinValue before any caller assigns them.
    /// </summary>
    public DataView()
    {
        Slots = [];
        Charts = [];
        Description = String.Empty;
        CreatedOn = DateTimeOffset.MinValue;
        TemplateAppliedOn = DateTimeOffset.MinValue;
    }
}
