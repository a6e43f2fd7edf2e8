using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.DataViews.Requests;

/// <summary>
/// Moves a chart one way through the chart order of a data view.
/// </summary>
[EntityInformation(Name = "DataView")]
public class MoveChartCommand : BaseCommand
{
    /// <summary>
    /// DataView-ID.
    /// </summary>
    public required Guid DataViewId { get; init; }

    /// <summary>
    /// Chart-ID of the chart to move.
    /// </summary>
    public required Guid ChartSettingsId { get; init; }

    /// <summary>
    /// True, the chart is moved up the order.
    /// </summary>
    public bool DirectionUp { get; set; }
}
