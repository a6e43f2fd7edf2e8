/*
 * Holds the replayed name and graph templates of a graph column template; it opts into snapshots
 * and sets NumberOfEventsBeforeSnapshot to 20 through SnapshotBase overrides.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Aggregate
{
    public class GraphColumnTemplateSnapshot : SnapshotBase
    {
        public override bool AllowSnapshots => true;

        public override int NumberOfEventsBeforeSnapshot => 20;

        public string? Name { get; set; }

        public List<GraphTemplateEntity> GraphTemplates { get; set; } = new List<GraphTemplateEntity>();
    }
}
