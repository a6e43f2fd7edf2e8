using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Experiments.Contract;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SollaRix.Server.Domain.Experiments.Execution.ExecutionControl;
/// <summary>
/// Provides a validator for the ExecuteLuaDuringScriptExecutionCommand request.
/// </summary>
public class ExecuteLuaOnScriptCommandValidator : ContextAbstractValidator<ExecuteLuaDuringScriptExecutionCommand, DynamicValidationContext>
{
    /// <summary>
    /// Initializes a new instance of the validator.
    /// </summary>
    public ExecuteLuaOnScriptCommandValidator()
    {
        // Actions
        RuleForEach(x => x.ScriptExecutions).ChildRules(i =>
        {
            // Target Experiment ID
            i.RuleFor(e => e.ExperimentId).NotEmpty().CustomAsync(ExperimentMustBeResumeableAsync);
            // Every target must carry all four IDs; an empty Guid fails NotEmpty.
            i.RuleFor(e => e.CellGroupId).NotEmpty();
            i.RuleFor(e => e.ScriptExecutionId).NotEmpty();
            i.RuleFor(e => e.ControllerId).NotEmpty();
        });
    }

    /// <summary>
    /// Validate the target experiment has running or paused scripts
    /// </summary>
    /// <param name="experimentId">The experiment ID to test.</param>
    /// <param name="context">The validation context.</param>
    /// <param name="c">The calling cancellation token.</param>
    private async Task ExperimentMustBeResumeableAsync(Guid experimentId, ValidationContext<ScriptExecutionActionTarget> context, CancellationToken c)
    {
        // Extract Update Arguments
        var transaction = context.GetFromContextData<SharedTransaction>();

        // Both SharedTransaction and IExperimentScriptExecutionCrossDomainService must be in the
        // context data, so the lookup runs inside the caller's transaction.
        var executions = await context.GetFromContextData<IExperimentScriptExecutionCrossDomainService>()
            .LoadExecutionsAsync(new Guid[] { experimentId }, false, transaction)
            .ConfigureAwait(false);

        // Verify There are paused or runnings scripts
        if (executions.All(i => i.ScriptExecutionState != ScriptExecutionState.Running && i.ScriptExecutionState != ScriptExecutionState.Paused))
        {
            // All() is true for an empty sequence, so an experiment with no executions at all also
            // fails here. Example: states {completed, paused} pass, while {} or {completed} fail.
            context.AddFailure(context.PropertyPath, $"The experiment with the id {experimentId} has no running or paused scripts");
        }
    }
}
