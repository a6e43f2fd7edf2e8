/*
 * Holds the script state that ScriptAggregate's hydrators write and its command processors read.
 * AllowSnapshots returns false here, and the event threshold of 20 is also given.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate
{
    public class ScriptSnapshot: SnapshotBase
    {
        public ushort[] Body { get; set; }

        public string Hash { get; set; }

        public bool IsProtected { get; set; }

        public bool IsComposerScript { get; set; }

        /// <summary>
        /// Starts as an empty list, so FieldListAdded can add ids and the Any and All checks work
        /// before any list is linked.
        /// </summary>
        public IList<Guid> FieldListIds { get; set; } = new List<Guid>();

        public ScriptTypeEnum ScriptType { get; set; }

        /// <summary>
        /// Guid.Empty means no graph column is set, and AddGraphColumn compares against this value.
        /// </summary>
        public Guid GraphColumnId { get; set; }

        public override bool AllowSnapshots => false;

        public override int NumberOfEventsBeforeSnapshot => 20;
    }
}
