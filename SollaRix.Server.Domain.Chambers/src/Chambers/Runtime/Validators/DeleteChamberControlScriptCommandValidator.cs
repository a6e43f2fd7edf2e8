/*
 * Validates a request to delete chamber control scripts. The id list must not be empty, and each
 * id must be non-empty and must not name a built-in script, which is looked up through the
 * repository and SharedTransaction taken from the validation context data.
 */
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllerScripts.Requests;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Chambers.ChamberControlScripts;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;

namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators;

public class DeleteChamberControlScriptCommandValidator : ContextAbstractValidator<DeleteChamberControlScriptCommand, DynamicValidationContext>
{
    public DeleteChamberControlScriptCommandValidator()
    {
        RuleFor(cmd => cmd.ChamberControlScriptIds).NotEmpty();
        // The check runs once per element, so each built-in id in a mixed list adds its own
        // failure, and ids that load nothing pass.
        RuleForEach(cmd => cmd.ChamberControlScriptIds).NotEmpty().CustomAsync(CheckForBuiltinAsync);
    }

    private async Task CheckForBuiltinAsync(Guid temperatureControlScriptId, ValidationContext<DeleteChamberControlScriptCommand> context, CancellationToken cancellationToken)
    {
        var transaction = context.GetFromContextData<SharedTransaction>();

        var temperatureControlScriptRepository = context.GetFromContextData<ITemperatureControlScriptRepository>();
        var temperatureControlScript = await temperatureControlScriptRepository.LoadAsync(temperatureControlScriptId, transaction).ConfigureAwait(false);
        if (temperatureControlScript?.IsBuiltin ?? false)
        {
            context.AddFailure("Built-in scripts cannot be deleted");
        }
    }
}
