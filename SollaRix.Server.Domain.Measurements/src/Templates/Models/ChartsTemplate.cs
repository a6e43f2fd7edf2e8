/*
 * Describes a named chart template for one data view type, with its chart settings and an optional
 * starting global filter.
 */
using SollaRix.Server.Domain.Measurements.Charts.Models;
using SollaRix.Server.Domain.Measurements.DataViews.Models;
using SollaRix.Server.Utils.Common.Domains;

namespace SollaRix.Server.Domain.Measurements.Templates.Models;

public record ChartsTemplate : BaseEntity
{
    public required string Name { get; set; }

    public required DataViewType DataViewType { get; set; }

    public required TemplateChartSettings[] Settings { get; set; }

    /// <summary>
    /// Not required, so it may stay null, while the members above must be set when the record is
    /// created.
    /// </summary>
    public ChartSettingsFilter? InitialGlobalFilter { get; set; }
}
