/*
 * Describes one series by measurement, name, field list id and name, X and Y axes, an int
 * ArgbColor, plot type, attribute fields and series id.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellGrids;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs;

public class SeriesHeader
{
    /// <summary>
    /// Sets Guids to Guid.Empty, strings to empty, each axis to an empty AxisHeader and ArgbColor
    /// to 0, so no string or axis starts null; PlotType and SeriesId keep defaults.
    /// </summary>
    public SeriesHeader()
    {
        MeasurementId = Guid.Empty;
        Name = string.Empty;
        FieldListName = string.Empty;
        FieldListId = Guid.Empty;
        XAxis = new AxisHeader { FieldId = Guid.Empty, Name = string.Empty, Unit = string.Empty };
        YAxis = new AxisHeader { FieldId = Guid.Empty, Name = string.Empty, Unit = string.Empty };
        ArgbColor = 0;
    }

    public Guid MeasurementId { get; set; }

    public string Name { get; set; }

    public Guid FieldListId { get; set; }

    public string FieldListName { get; set; }

    public AxisHeader XAxis { get; set; }

    public AxisHeader YAxis { get; set; }

    public int ArgbColor { get; set; }

    public PlotType PlotType { get; set; }

    public List<AttributeField> AttributeFields { get; set; } = new();

    public Guid SeriesId { get; set; }
}
