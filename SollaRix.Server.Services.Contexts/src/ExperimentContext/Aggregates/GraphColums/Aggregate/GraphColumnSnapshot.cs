/*
 * Snapshot state of a graph column, holding the ordered graph list created empty. It allows
 * snapshots and reports 20 for NumberOfEventsBeforeSnapshot.
 */
using System.Collections.ObjectModel;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate;

public class GraphColumnSnapshot : SnapshotBase
{
    public GraphColumnSnapshot()
    {
        GraphEntities = new ObservableCollection<GraphEntity>();
    }

    public ObservableCollection<GraphEntity> GraphEntities { get; set; }

    public override bool AllowSnapshots => true;
    public override int NumberOfEventsBeforeSnapshot => 20;
}
