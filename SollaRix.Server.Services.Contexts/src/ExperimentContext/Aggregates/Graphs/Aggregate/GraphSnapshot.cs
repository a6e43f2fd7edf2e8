/*
 * Holds a graph's saved state: layout settings, column and script ids, a name and a list of
 * series. Each member starts at an empty value, so a new snapshot has no null members.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.Graph;
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate
{
    public class GraphSnapshot : SnapshotBase
    {
        public GraphLayoutSettings LayoutSettings { get; set; } = new GraphLayoutSettings();
        public Guid GraphColumnId { get; set; } = Guid.Empty;
        public Guid ScriptId { get; set; } = Guid.Empty;
        public string Name { get; set; } = string.Empty;
        public GraphSnapshot()
        {
            this.Series = new List<SeriesEntity>();
        }

        public IList<SeriesEntity> Series { get; set; }

        /// <summary>
        /// Fixed overrides of SnapshotBase: snapshots are allowed, with 20 as the event count.
        /// </summary>
        public override bool AllowSnapshots => true;

        public override int NumberOfEventsBeforeSnapshot => 20;
    }
}
