/*
 * Command asking the field list aggregate to switch the list's type, exposed through
 * IFieldListType.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands;

[BelongsToAggregate(typeof(FieldListAggregate), false)]
public class ChangeFieldListType : CommandBase, IFieldListType
{
    /// <summary>
    /// Nullable here, whereas FieldListTypeChanged holds a non-nullable FieldListTypeEnum, so a
    /// null type has no direct event value.
    /// </summary>
    public FieldListTypeEnum? FieldListType { get; set; }
}
