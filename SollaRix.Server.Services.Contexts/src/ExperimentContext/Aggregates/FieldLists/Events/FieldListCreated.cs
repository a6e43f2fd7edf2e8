/*
 * Event recording a new field list with its name, type, three boolean capability flags and its
 * initial fields.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Events
{
    public class FieldListCreated : EventBase
    {
        public string? Name { get; set; }

        public bool IsComposerRelated { get; set; }

        public bool CanPublishLiveVoltageCurrentData { get; set; }

        public bool CanPublishLiveConnectionMatrixData { get; set; }

        public FieldListTypeEnum FieldListType { get; set; }

        /// <summary>
        /// Starts as an empty list, so a field list created without fields holds zero items rather
        /// than null.
        /// </summary>
        public List<Field> Fields { get; set; } = new List<Field>();
    }
}
