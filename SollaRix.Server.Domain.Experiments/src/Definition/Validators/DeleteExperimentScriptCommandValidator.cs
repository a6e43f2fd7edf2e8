/*
 * Validates a request to delete scripts from a cell group. The experiment and group ids must be
 * set, and the group must exist in that experiment. The script id list must be non-empty, and each
 * id in it must be non-empty and pass the shared check against executed scripts.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Definition.Validators
{
    public class DeleteExperimentScriptCommandValidator : ContextAbstractValidator<DeleteExperimentScriptCommand, DynamicValidationContext>
    {
        public DeleteExperimentScriptCommandValidator()
        {
            RuleFor(x => x.ExperimentId).NotNull().NotEmpty();
            RuleFor(x => x.ExperimentCellGroupId).NotNull().NotEmpty().CustomAsync(ExperimentValidationHelper.PerformGroupExistsInProvidedExperimentCheckAsync);
            RuleFor(x => x.ExperimentScriptIds).NotNull().NotEmpty();
            RuleForEach(x => x.ExperimentScriptIds).NotEmpty().CustomAsync(ExperimentValidationHelper.ScriptInExperimentMustNotBeExecutedAsync);
            RuleForEach(x => x.ExperimentScriptIds).NotNull().NotEmpty();
        }
    }
}
