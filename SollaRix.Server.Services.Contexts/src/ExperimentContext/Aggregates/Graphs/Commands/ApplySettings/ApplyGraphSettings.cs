/*
 * Graph aggregate command that batches series edits for one experiment and composer: renames,
 * colour and plot-type changes, removals and new series. Every list starts empty rather than null,
 * so a sender can fill only the changes it needs.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands.ApplySettings;

[BelongsToAggregate(typeof(GraphAggregate))]
public class ApplyGraphSettings : CommandBase
{
    public Guid ExperimentId { get; set; }
    public Guid ComposerId { get; set; }
    public List<SeriesNameChange> SeriesNameChanges { get; set; } = new List<SeriesNameChange>();
    public List<SeriesColorChange> SeriesColorChanges { get; set; } = new List<SeriesColorChange>();
    public List<SeriesPlotTypeChange>SeriesPlotTypeChanges { get; set; }= new List<SeriesPlotTypeChange>();
    public List<SeriesIdentification> SeriesToRemove { get; set; } = new List<SeriesIdentification>();
    public List<SeriesHeader> SeriesToCreate { get; set; } = new List<SeriesHeader>();
}
