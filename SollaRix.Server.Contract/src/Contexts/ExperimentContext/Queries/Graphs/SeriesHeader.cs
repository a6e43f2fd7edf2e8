/*
 * Header for a plotted series that sets out its measurement, its field list, the X and Y axes, its
 * color, its plot type and its attribute fields.
 */
using SollaRix.Server.Contract.Notification.Graph;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Graphs;

public class SeriesHeader
{
    /// <summary>
    /// Uses empty Guids and empty strings instead of null, and gives each axis its own AxisHeader,
    /// so readers can reach axis fields without null checks.
    /// </summary>
    public SeriesHeader()
    {
        MeasurementId = Guid.Empty;
        Name = string.Empty;
        FieldListId = Guid.Empty;
        XAxis = new AxisHeader { FieldId = Guid.Empty, Name = string.Empty, Unit = string.Empty };
        YAxis = new AxisHeader { FieldId = Guid.Empty, Name = string.Empty, Unit = string.Empty };
        // An ARGB value of 0 puts alpha, red, green and blue all at zero.
        ArgbColor = 0;
    }

    public Guid MeasurementId { get; set; }

    public string Name { get; set; }

    public Guid FieldListId { get; set; }

    public AxisHeader XAxis { get; set; }

    public AxisHeader YAxis { get; set; }

    public int ArgbColor { get; set; }

    /// <summary>
    /// The constructor does not set this, so it keeps the enum's default value.
    /// </summary>
    public PlotType PlotType { get; set; }

    public List<Guid> AttributeFieldIds { get; set; } = new List<Guid>();
}
