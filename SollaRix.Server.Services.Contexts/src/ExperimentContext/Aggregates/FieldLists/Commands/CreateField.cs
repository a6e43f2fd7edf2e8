/*
 * Command carrying a field's identifier, name, unit and nullable value type. ChangeFieldUnit,
 * ChangeFieldValueType and RenameField each carry a subset of these members.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;
using SollaRix.Server.Contract.Notification.Graph;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands;

[BelongsToAggregateAttribute(typeof(FieldListAggregate))]
public class CreateField : CommandBase, IFieldName, IFieldUnit, IFieldId, IFieldValueType
{
    /// <summary>
    /// Nothing here generates this value; if it is left unset, it is Guid.Empty.
    /// </summary>
    public Guid FieldId { get; set; }
    public string Name { get; set; }
    public string Unit { get; set; }
    public FieldType? FieldType { get; set; }
}
