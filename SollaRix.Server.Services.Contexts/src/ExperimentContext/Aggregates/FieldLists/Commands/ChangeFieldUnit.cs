/*
 * Command carrying a new unit string for the field picked by FieldId. Its attribute ties it to
 * FieldListAggregate.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands;

[BelongsToAggregateAttribute(typeof(FieldListAggregate))]
public class ChangeFieldUnit : CommandBase, IFieldUnit, IFieldId
{
    public Guid FieldId { get; set; }
    /// <summary>
    /// Left unset, this stays null, because there is no initializer here, as with FieldEntity.Unit.
    /// </summary>
    public string Unit { get; set; }
}
