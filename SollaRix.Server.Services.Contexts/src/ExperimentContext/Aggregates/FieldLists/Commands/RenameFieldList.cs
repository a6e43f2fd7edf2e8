/*
 * Carries only a new name for FieldListAggregate; its attribute omits the second argument that
 * CreateFieldList passes to start a new aggregate, so it targets an existing list.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands;

/// <summary>
/// Renames the whole list; IFieldListName shares name validation with CreateFieldList.
/// </summary>
[BelongsToAggregateAttribute(typeof(FieldListAggregate))]
public class RenameFieldList : CommandBase, IFieldListName
{
    /// <summary>
    /// Has no initializer, unlike CreateFieldList.Fields, so it starts as null until a value is
    /// assigned.
    /// </summary>
    public string Name { get; set; } 
}
