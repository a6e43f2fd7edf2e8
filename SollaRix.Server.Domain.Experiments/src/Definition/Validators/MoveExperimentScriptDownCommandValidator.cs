/*
 * Validates moving one or more experiment scripts down inside a cell group. The whole id list is
 * checked once: the group's scripts are loaded, those already executed in this group are dropped,
 * the rest are sorted by target position, and the move is rejected when the lowest-placed selected
 * script already sits last. Each id is also checked by a shared helper against script execution.
 * The services and shared transaction come from the validation context data.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using SollaRix.Server.Domain.Experiments.Definition.Cross;
using SollaRix.Server.Domain.Experiments.Execution.ExecutionControl;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Definition.Validators
{
    public class MoveExperimentScriptDownCommandValidator : ContextAbstractValidator<MoveExperimentScriptDownCommand, DynamicValidationContext>
    {
        public MoveExperimentScriptDownCommandValidator()
        {
            RuleFor(x => x.ExperimentId)
                .NotNull()
                .NotEmpty();

            RuleFor(x => x.ExperimentCellGroupId)
                .NotNull()
                .NotEmpty();

            // This custom rule gets the whole array at once, so the last-position check runs a
            // single time for all the selected ids together.
            RuleFor(x => x.ExperimentScriptIds)
                .NotNull()
                .NotEmpty()
                .CustomAsync(ScriptMustNotBeLastInExperimentAsync);

            RuleForEach(x => x.ExperimentScriptIds)
                .NotEmpty()
                .CustomAsync(ExperimentValidationHelper.ScriptInExperimentMustNotBeExecutedAsync);
        }

        private async Task ScriptMustNotBeLastInExperimentAsync(
            Guid[] scriptIds,
            ValidationContext<MoveExperimentScriptDownCommand> context,
            CancellationToken cancellationToken)
        {
            var command = context.GetAncestorWithValueType<MoveExperimentScriptDownCommand>() ?? throw new ArgumentNullException("MoveExperimentScriptDownCommand expected");
            var scriptService = context.GetFromContextData<IExperimentScriptCrossDomainService>();
            var scriptExecutionService = context.GetFromContextData<IExperimentScriptExecutionCrossDomainService>();
            var transaction = context.GetFromContextData<SharedTransaction>();
            var scripts = (await scriptService.LoadAllAsync(command.ExperimentId!.Value, command.ExperimentCellGroupId!.Value, transaction).ConfigureAwait(false));
            var executions = (await scriptExecutionService.LoadExecutionsAsync(new[] { command.ExperimentId.Value }, false, transaction).ConfigureAwait(false));
            // Executions are loaded for the whole experiment, so only those in this cell group
            // mark a script as executed.
            var executedScriptIds = executions.Where(i => i.ExperimentCellGroupId == command.ExperimentCellGroupId.Value).Select(i => i.ScriptId).ToArray();

            //the order to use, as filter out the executed scripts
            var orderedScripts = scripts
                .Where(s => !executedScriptIds.Contains(s.Id))
                .OrderBy(i => ((ExperimentScriptTarget)i.Target).Position)
                .ToArray();

            //the max position of the input scripts must not be the max position of all ordered ones
            var maxPosition = scriptIds
                .Select(id => orderedScripts.FindIndexOf(i => i.Id == id))
                .Max();

            // For example, with unexecuted scripts A, B and C at indexes 0 to 2, moving A and C
            // gives a highest index of 2, which equals Length - 1 and fails; moving A and B gives
            // 1 and passes.
            if(maxPosition == orderedScripts.Length - 1)
            {
                context.AddFailure(context.PropertyPath, "Scrip is already the last position");
            }
        }
    }
}
