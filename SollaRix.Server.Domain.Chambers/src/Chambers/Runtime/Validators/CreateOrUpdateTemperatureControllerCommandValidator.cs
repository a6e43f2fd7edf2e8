/*
 * Checks a create-or-update temperature controller command. The name must be non-empty and must
 * not belong to another controller, and a script must be given with both its id and its name
 * filled in.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Requests;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;

namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators;

public class CreateOrUpdateTemperatureControllerCommandValidator :
    ContextAbstractValidator<CreateOrUpdateTemperatureControllerCommand, DynamicValidationContext>
{
    public CreateOrUpdateTemperatureControllerCommandValidator()
    {
        RuleFor(x => x.Name).NotEmpty().CustomAsync(BeUniqueNameAsync);
        RuleFor(x => x.TemperatureControlScript).NotEmpty();
        // The When guards stop these nested rules from reading a null script, so a missing script
        // is reported only by the rule above.
        RuleFor(x => x.TemperatureControlScript.TemperatureControlScriptId).NotEmpty()
            .When(x => x.TemperatureControlScript != null);
        RuleFor(x => x.TemperatureControlScript.TemperatureControlScriptName).NotEmpty()
            .When(x => x.TemperatureControlScript != null);
    }

    private async Task BeUniqueNameAsync(string name, ValidationContext<CreateOrUpdateTemperatureControllerCommand> context, CancellationToken cancellationToken)
    {
        // The repository and the shared transaction both come from the context data, so the caller
        // must put them there before validating.
        var sharedTransaction = context.GetFromContextData<SharedTransaction>();
        var existingTemperatureControllers = await context
            .GetFromContextData<ITemperatureControllerRepository>()
            .LoadAllByFieldValueAsync("Name", name, sharedTransaction)
            .ConfigureAwait(false);

        // The command's own id is left out so that an update keeping its name passes: with id 7, a
        // match on 7 alone passes, but a match on 9 fails.
        if (existingTemperatureControllers.Any(i => i.Id != context.InstanceToValidate.TemperatureControllerId))
        {
            context.AddFailure(context.PropertyPath,
                $"The provided name '{name}' already exists.");
        }
    }
}
