/*
 * Command naming a field by FieldId together with a value type. Its attribute ties it to
 * FieldListAggregate.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;
using SollaRix.Server.Contract.Notification.Graph;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands
{
    [BelongsToAggregateAttribute(typeof(FieldListAggregate))]
    public class ChangeFieldValueType : CommandBase, IFieldId, IFieldValueType
    {
        public Guid FieldId { get; set; }
        /// <summary>
        /// Nullable, so an omitted type arrives as null instead of the enum's zero value.
        /// FieldEntity.Type is non-nullable and cannot hold that null.
        /// </summary>
        public FieldType? FieldType { get; set; }
    }
}
