/*
 * Internal command for TestCellAggregate that declares no members beyond what CommandBase
 * supplies, so only its type distinguishes it.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCellInExperiment;

[BelongsToAggregate(ofType: typeof(TestCellAggregate), isFromExternalApplication: false)]
public class RemoveTestCellAssignment : CommandBase { }
