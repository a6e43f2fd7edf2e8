/*
 * Command carrying a FieldId and a name, tagged for FieldListAggregate. It holds no unit or value
 * type.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands
{
    [BelongsToAggregateAttribute(typeof(FieldListAggregate))]
    public class RenameField : CommandBase, IFieldName, IFieldId
    {
        public Guid FieldId { get; set; }
        /// <summary>
        /// Stays null if the sender leaves it unset.
        /// </summary>
        public string Name { get; set; }
    }
}
