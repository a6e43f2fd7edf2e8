/*
 * Internal command for TestCellAggregate with no members of its own, so only its type carries
 * meaning.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCellInExperiment;

[BelongsToAggregate(ofType: typeof(TestCellAggregate), isFromExternalApplication: false)]
public class TestCellStartExperiment : CommandBase { }
