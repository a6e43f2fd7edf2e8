/*
 * Command with no members of its own. Beyond what CommandBase holds, only its type tells
 * FieldListAggregate what is asked.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands
{
    [BelongsToAggregateAttribute(typeof(FieldListAggregate))]
    public class CompleteFieldList : CommandBase
    {
    }
}
