/*
 * Validates a request to move experiment scripts up within one cell group. It requires the
 * experiment, the group and a non-empty list of script ids. It rejects the move when any selected
 * script is already first among the group's unexecuted scripts. Each id is also checked, through a
 * shared helper, to be a script that has not been executed. Services and the shared transaction
 * are read from the validation context data, so validation must run with that data supplied.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using SollaRix.Server.Domain.Experiments.Definition.Cross;
using SollaRix.Server.Domain.Experiments.Execution.ExecutionControl;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;
using FluentValidation.Internal;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SollaRix.Server.Domain.Experiments.Definition.Validators
{
    public class MoveExperimentScriptUpCommandValidator : ContextAbstractValidator<MoveExperimentScriptUpCommand, DynamicValidationContext>
    {

        public MoveExperimentScriptUpCommandValidator()
        {
            RuleFor(x => x.ExperimentId).NotNull().NotEmpty();
            RuleFor(x => x.ExperimentCellGroupId).NotNull().NotEmpty();

            // The whole-list async check runs once per command and compares all selected ids
            // together. The per-element rules below run once for each id.
            RuleFor(x => x.ExperimentScriptIds)
                .NotNull()
                .NotEmpty()
                .CustomAsync(ScriptMustNotBeFirstInExperimentAsync);

            RuleForEach(x => x.ExperimentScriptIds).NotNull().NotEmpty();

            RuleForEach(x => x.ExperimentScriptIds)
                .NotEmpty()
                .CustomAsync(ExperimentValidationHelper.ScriptInExperimentMustNotBeExecutedAsync);
        }

        /// <summary>
        /// Rebuilds the order a move would act on: the group's scripts minus those already
        /// executed, sorted by target position. If the smallest index among the selected ids is 0,
        /// the block is already at the top. Example: with A executed and B, C unexecuted, selecting
        /// B gives index 0 and fails, while selecting C gives index 1 and passes.
        /// </summary>
        private async Task ScriptMustNotBeFirstInExperimentAsync(Guid[] scriptIds, ValidationContext<MoveExperimentScriptUpCommand> context, CancellationToken c)
        {
            var command = context.GetAncestorWithValueType<MoveExperimentScriptUpCommand>()
                          ?? throw new ArgumentNullException("MoveExperimentScriptUpCommand expected");

            var service = context.GetFromContextData<IExperimentScriptCrossDomainService>();
            var scriptExecutionService = context.GetFromContextData<IExperimentScriptExecutionCrossDomainService>();
            var transaction = context.GetFromContextData<Utils.Server.Database.SharedTransaction>();

            // A null ExperimentId or ExperimentCellGroupId makes .Value throw here instead of
            // adding a failure.
            var scripts = await service
                .LoadAllAsync(command.ExperimentId!.Value, command.ExperimentCellGroupId!.Value, transaction)
                .ConfigureAwait(false);

            // Executions are loaded for the whole experiment, so the next step narrows them to
            // this cell group.
            var executions = await scriptExecutionService
                .LoadExecutionsAsync(new[] { command.ExperimentId.Value }, false, transaction)
                .ConfigureAwait(false);

            var executedScriptIds = executions
                .Where(i => i.ExperimentCellGroupId == command.ExperimentCellGroupId!.Value)
                .Select(i => i.ScriptId)
                .ToArray();

            var orderedScripts = scripts
                .Where(s => !executedScriptIds.Contains(s.Id))
                .OrderBy(i => ((ExperimentScriptTarget)i.Target).Position).ToArray();

            var position = scriptIds.Min(id => orderedScripts.FindIndexOf(i => i.Id == id));
            if (position == 0)
            {
                context.AddFailure(context.PropertyPath, "Script is already at the first position.");
            }
        }
    }
}
