/*
 * Checks a pause request. Every entry in ScriptExecutions must be present and carry non-empty
 * experiment, cell group, script execution and controller ids. Each entry's experiment must also
 * have at least one running script execution, loaded through a service and transaction read from
 * the validation context data.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Experiments.Contract;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Execution.ExecutionControl
{
    public class PauseExperimentCommandValidator : ContextAbstractValidator<PauseExperimentCommand, DynamicValidationContext>
    {
        public PauseExperimentCommandValidator()
        {
            // Rules run per element, so the running check reloads executions once for each entry,
            // even when entries share an experiment.
            this.RuleForEach(x => x.ScriptExecutions)
                .NotEmpty()
                .NotNull()
                .ChildRules(i =>
                {
                    i.RuleFor(e => e.ExperimentId)
                    .NotEmpty()
                    .CustomAsync(this.ExperimentMustBePauseableAsync);

                    i.RuleFor(e => e.CellGroupId)
                    .NotEmpty();

                    i.RuleFor(e => e.ScriptExecutionId)
                    .NotEmpty();

                    i.RuleFor(e => e.ControllerId)
                    .NotEmpty();
                });
        }

        private async Task ExperimentMustBePauseableAsync(Guid experimentId, ValidationContext<ScriptExecutionActionTarget> context, CancellationToken c)
        {
            var transaction = context.GetFromContextData<Utils.Server.Database.SharedTransaction>();
            var scriptExecutionCrossDomainService = context.GetFromContextData<IExperimentScriptExecutionCrossDomainService>();
            var scriptExecutions = await scriptExecutionCrossDomainService.LoadExecutionsAsync(new[] { experimentId }, false, transaction)
                .ConfigureAwait(false);
            // All is true for an empty result, so an experiment with no executions fails too; for
            // example, states Paused, Paused fail while Paused, Running passes.
            var hasNoRunningExecutions = scriptExecutions.All(i => i.ScriptExecutionState != ScriptExecutionState.Running);
            if (hasNoRunningExecutions)
            {
                // Failure is keyed to this entry's ExperimentId path, not to the whole command.
                context.AddFailure(context.PropertyPath, $"The experiment with the id {experimentId} has no running script executions");
            }
        }
    }
}
