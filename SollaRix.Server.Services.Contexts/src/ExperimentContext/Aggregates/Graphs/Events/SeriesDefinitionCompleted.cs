/*
 * Event payload defining a series: experiment, measurement, composer and series ids, the series
 * name, the field list id, X and Y field ids with axis names and units, the plot type, and
 * attribute fields. The two axis groups match AxisHeader's FieldId, Name and Unit, and
 * AttributeFields starts empty.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellGrids;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Events;

public class SeriesDefinitionCompleted : EventBase
{
    public Guid ExperimentId { get; set; }

    public Guid MeasurementId { get; set; }

    public Guid ComposerId { get; set; }

    public Guid SeriesId { get; set; }

    public string SeriesName { get; set; }

    public Guid FieldListId { get; set; }

    public Guid XFieldId { get; set; }

    public Guid YFieldId { get; set; }

    public string XAxisName { get; set; }

    public string XAxisUnit { get; set; }

    public string YAxisName { get; set; }

    public string YAxisUnit { get; set; }

    public PlotType PlotType { get; set; }

    public List<AttributeField> AttributeFields { get; set; } = new();
}
