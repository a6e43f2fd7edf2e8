/*
 * Empty command tied to GraphColumnAggregate, matching in name the DuplicateGraphColumnFinished
 * event.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands
{
    [BelongsToAggregate(typeof(GraphColumnAggregate), false)]
    public class DuplicateGraphColumnFinish: CommandBase
    {

    }
}
