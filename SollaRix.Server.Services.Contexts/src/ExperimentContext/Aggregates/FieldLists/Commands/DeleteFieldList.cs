/*
 * Command with no members of its own, tagged for FieldListAggregate. Like CompleteFieldList, only
 * its type sets it apart.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands
{
    [BelongsToAggregateAttribute(typeof(FieldListAggregate))]
    public class DeleteFieldList : CommandBase
    {
    }
}
