/*
 * Command that carries only a FieldId and is tagged for FieldListAggregate. No other field data
 * travels with it.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands;

[BelongsToAggregateAttribute(typeof(FieldListAggregate))]
public class DeleteField : CommandBase, IFieldId
{
    /// <summary>
    /// Guid.Empty when not set.
    /// </summary>
    public Guid FieldId { get; set; }
}
