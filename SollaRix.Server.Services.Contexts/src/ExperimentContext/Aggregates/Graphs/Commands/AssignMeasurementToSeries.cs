/*
 * Graph aggregate command that links a measurement, with its script and experiment cell, to a
 * series within an experiment. Its experiment, measurement and series ids are exposed through
 * interfaces from the validator components namespace.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands;

[BelongsToAggregate(typeof(GraphAggregate))]
public class AssignMeasurementToSeries : CommandBase, IExperimentId, IMeasurementId, ISeriesId
{
    public Guid ExperimentId { get; set; }
    public Guid MeasurementId { get; set; }
    /// <summary>
    /// ScriptId and ExperimentCellId have no matching id interface here.
    /// </summary>
    public Guid ScriptId { get; set; }
    public Guid ExperimentCellId { get; set; }
    public Guid SeriesId { get; set; }
}
