/*
 * Checks a resume request. Every entry in ScriptExecutions must be present and carry non-empty
 * experiment, cell group, script execution and controller ids. Each entry's experiment must also
 * have at least one paused script execution, loaded through a service and transaction read from
 * the validation context data.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Experiments.Contract;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Execution.ExecutionControl
{
    public class ResumeExperimentCommandValidator : ContextAbstractValidator<ResumeExperimentCommand, DynamicValidationContext>
    {
        public ResumeExperimentCommandValidator()
        {
            // The paused check runs once per entry, so two entries naming the same experiment load
            // its executions twice.
            this.RuleForEach(x => x.ScriptExecutions)
                .NotEmpty()
                .NotNull()
                .ChildRules(i =>
                {
                    i.RuleFor(e => e.ExperimentId)
                    .NotEmpty()
                    .CustomAsync(this.ExperimentMustBeResumeableAsync);

                    i.RuleFor(e => e.CellGroupId)
                    .NotEmpty();

                    i.RuleFor(e => e.ScriptExecutionId)
                    .NotEmpty();

                    i.RuleFor(e => e.ControllerId)
                    .NotEmpty();
                });
        }

        private async Task ExperimentMustBeResumeableAsync(Guid experimentId, ValidationContext<ScriptExecutionActionTarget> context, CancellationToken c)
        {
            var transaction = context.GetFromContextData<SharedTransaction>();
            var scriptExecutionCrossDomainService = context.GetFromContextData<IExperimentScriptExecutionCrossDomainService>();
            var scriptExecutions = await scriptExecutionCrossDomainService.LoadExecutionsAsync(new[] { experimentId }, false, transaction)
                .ConfigureAwait(false);
            // An empty execution list makes All true and so fails the check; for example, states
            // Running, Running fail while Running, Paused passes.
            var hasNoPausedExecutions = scriptExecutions.All(i => i.ScriptExecutionState != ScriptExecutionState.Paused);
            if (hasNoPausedExecutions)
            {
                // Using context.PropertyPath reports the failure against this entry's
                // ExperimentId, not the command as a whole.
                context.AddFailure(context.PropertyPath, $"The experiment with the id {experimentId} has no paused script executions");
            }
        }
    }
}
