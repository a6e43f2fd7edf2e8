/*
 * A command that carries the ids of charts in a data view, together with optional UI settings for
 * those charts.
 */
using System;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Measurements.Contract.Templates.Requests;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.DataViews;


[EntityInformation(Name = "DataView")]
public class DataViewChartDuplicateCommand : BaseCommand
{
    public required Guid DataViewId { get; set; }
    public required Guid[] ChartIds { get; init; }
    /// <summary>
    /// This defaults to an empty collection, so leaving it unset gives an empty array rather than
    /// null.
    /// </summary>
    public ChartUiSettings[] Charts { get; set; } = [];
}
