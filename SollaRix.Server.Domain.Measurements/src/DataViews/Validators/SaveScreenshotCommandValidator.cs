/*
 * Rejects screenshot save requests unless the script execution id, name and Base64 payload are all
 * present and non-empty.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Measurements.Contract.Outputs;
using FluentValidation;

namespace SollaRix.Server.Domain.Measurements.DataViews.Validators
{
    public class SaveScreenshotCommandValidator : ContextAbstractValidator<SaveScreenshotCommand, DynamicValidationContext>
    {
        public SaveScreenshotCommandValidator()
        {
            RuleFor(x => x.ScriptExecutionId).NotNull().NotEmpty();
            RuleFor(x => x.Name).NotNull().NotEmpty();
            // Only presence is checked, so the Base64 text is never decoded or checked for format
            // here.
            RuleFor(x => x.Base64).NotNull().NotEmpty();
        }
    }
}
