/*
 * Defines a command with no fields of its own for an existing experiment execution aggregate, as
 * isCreateCommand false marks.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Commands;

[BelongsToAggregate(typeof(ExperimentExecutionAggregate), isCreateCommand: false)]
public class AbortAllExecution : CommandBase;
