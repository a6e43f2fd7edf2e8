using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.DataViews.Requests;

/// <summary>
/// Places one chart directly below another within the same data view.
/// </summary>
[EntityInformation(Name = "DataView")]
public class MoveChartBelowCommand : BaseCommand
{
    /// <summary>
    /// DataView-ID.
    /// </summary>
    public required Guid DataViewId { get; init; }

    /// <summary>
    /// Chart-ID of the chart the client wants to move.
    /// </summary>
    public required Guid ChartSettingsId { get; init; }

    /// <summary>
    /// Chart-ID of the chart below which the client wants to move the chart.
    /// </summary>
    public required Guid? BelowChartSettingsId { get; init; }
}
