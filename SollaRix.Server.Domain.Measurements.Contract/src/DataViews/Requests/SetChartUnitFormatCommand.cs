using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.DataViews.Requests;

/// <summary>
/// Sets the data type, unit and display format of a value shown on one axis of a chart.
/// </summary>
[EntityInformation(Name = "DataView")]
public class SetChartUnitFormatCommand : BaseCommand
{
    /// <summary>
    /// DataView-ID.
    /// </summary>
    public required Guid DataViewId { get; init; }

    /// <summary>
    /// Chart-ID.
    /// </summary>
    public Guid? ChartId { get; init; }

    /// <summary>
    /// Is the value for the x-axis or for a y-axis.
    /// </summary>
    public bool IsXAxis { get; set; }

    /// <summary>
    /// Data type of the value or measure.
    /// </summary>
    public required string DataType { get; set; }

    /// <summary>
    /// Unit of the value or measure.
    /// </summary>
    public required string Unit { get; set; }

    /// <summary>
    /// Format of the value or measure.
    /// </summary>
    public required string Format { get; set; }
}
