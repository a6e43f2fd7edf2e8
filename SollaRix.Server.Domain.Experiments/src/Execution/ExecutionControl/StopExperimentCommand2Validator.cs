/*
 * Rejects a stop request that names no experiments. For each id, it loads that experiment's script
 * executions and fails unless at least one has not finished.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Experiments.Contract;
using FluentValidation;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.Validation;

namespace SollaRix.Server.Domain.Experiments.Execution.ExecutionControl;

public class StopExperimentCommand2Validator : ContextAbstractValidator<StopExperiment2Command, DynamicValidationContext>
{
    public StopExperimentCommand2Validator()
    {
        RuleFor(e => e.ExperimentIds).NotEmpty().ForEach(e =>
        {
            e.CustomAsync(ExperimentMustBeStopableAsync);
        });
    }
    /// <summary>
    /// The context is typed on the id collection because this check runs as a child rule of
    /// ExperimentIds.
    /// </summary>
    private async Task ExperimentMustBeStopableAsync(Guid experimentId, ValidationContext<IEnumerable<Guid>> context, CancellationToken c)
    {
        var transaction = context.GetFromContextData<SharedTransaction>();

        var executionService = context.GetFromContextData<IExperimentScriptExecutionCrossDomainService>();
        var executions = await executionService.LoadExecutionsAsync(new[] { experimentId }, false, transaction).ConfigureAwait(false);


        // All returns true on an empty sequence, so an experiment with no executions at all also
        // fails with this message.
        if (executions.All(i => i.ScriptExecutionState.IsFinished()))
        {
            context.AddFailure(context.PropertyPath, $"The experiment with the id {experimentId} has no running script executions");
        }
    }
}
