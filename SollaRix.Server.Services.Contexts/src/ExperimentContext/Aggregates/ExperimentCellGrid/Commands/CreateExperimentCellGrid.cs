/*
 * Command that creates an ExperimentCellGridAggregate; it adds no members, so all the data it
 * carries comes from CommandBase.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentCellGrid.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentCellGrid.Commands;

[BelongsToAggregate(typeof(ExperimentCellGridAggregate), true)]
public class CreateExperimentCellGrid : CommandBase
{
}
