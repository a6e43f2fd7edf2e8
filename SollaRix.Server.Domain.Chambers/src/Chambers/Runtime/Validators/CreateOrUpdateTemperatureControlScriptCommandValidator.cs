/*
 * Validates a create-or-update request for a temperature control script before it is saved.
 * Synchronous rules require a name and Lua text and check that the temperature settings are in
 * order. Two async checks read the script repository, using the repository and the
 * SharedTransaction that the caller must place in the validation context data. One check rejects a
 * name held by a different script, and the other rejects changes to a script marked built-in.
 */
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllerScripts.Requests;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Chambers.ChamberControlScripts;
using SollaRix.Server.Domain.Chambers.Models;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;

namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators;

public class CreateOrUpdateTemperatureControlScriptCommandValidator : ContextAbstractValidator<CreateOrUpdateTemperatureControlScriptCommand, DynamicValidationContext>
{
    public CreateOrUpdateTemperatureControlScriptCommandValidator()
    {
        RuleFor(x => x.Name)
            .NotEmpty()
            .CustomAsync(BeUniqueNameAsync);

        RuleFor(x => x.Lua)
            .NotEmpty();

        // The ordering is strict, so Min 10 with Max 10 fails and the extended operating range
        // cannot have zero width.
        RuleFor(x => x.Settings.MinTemperature)
            .LessThan(x => x.Settings.MaxTemperature).WithMessage("Min temperature must be less than max temperature");

        // The two nominal bounds are compared only when both are given, and equal values pass
        // here, unlike the extended range.
        When(x => x.Settings.MinSpecifiedTemperature.HasValue && x.Settings.MaxSpecifiedTemperature.HasValue, () =>
        {
            RuleFor(x => x.Settings.MinSpecifiedTemperature)
                .LessThanOrEqualTo(x => x.Settings.MaxSpecifiedTemperature).WithMessage("Min nominal temperature must be less than max nominal temperature");
        });

        // A given nominal minimum must lie in [MinTemperature, MaxTemperature), so with Min -40
        // and Max 85 a nominal minimum of 85 fails.
        When( x => x.Settings.MinSpecifiedTemperature.HasValue, () =>
        {
            RuleFor(x => x.Settings.MinSpecifiedTemperature)
                .GreaterThanOrEqualTo(x => x.Settings.MinTemperature).WithMessage("Min nominal temperature must be greater than min extended operating temperature")
                .LessThan(x => x.Settings.MaxTemperature).WithMessage("Min nominal temperature must be less than max extended operating temperature");
        });

        // This mirrors the rule above: a given nominal maximum must lie in (MinTemperature,
        // MaxTemperature], so 85 passes with Max 85 but -40 fails with Min -40.
        When( x => x.Settings.MaxSpecifiedTemperature.HasValue, () =>
        {
            RuleFor(x => x.Settings.MaxSpecifiedTemperature)
                .LessThanOrEqualTo(x => x.Settings.MaxTemperature).WithMessage("Max nominal temperature must be less than max extended operating temperature")
                .GreaterThan(x => x.Settings.MinTemperature).WithMessage("Max nominal temperature must be greater than min extended operating temperature");
        });

        RuleFor(cmd => cmd.TemperatureControlScriptId)
            .CustomAsync(CheckForBuiltinAsync);
    }

    /// <summary>
    /// Loads the target script by id inside the shared transaction, and when the load returns null
    /// the null-safe check treats it as not built-in, so no failure is added.
    /// </summary>
    private async Task CheckForBuiltinAsync(Guid? temperatureControlScriptId, ValidationContext<CreateOrUpdateTemperatureControlScriptCommand> context, CancellationToken cancellationToken)
    {
        var transaction = context.GetFromContextData<SharedTransaction>();

        var temperatureControlScriptRepository = context.GetFromContextData<ITemperatureControlScriptRepository>();
        var temperatureControlScript = await temperatureControlScriptRepository.LoadAsync(temperatureControlScriptId, transaction).ConfigureAwait(false);
        if (temperatureControlScript?.IsBuiltin ?? false)
        {
            context.AddFailure("Built-in scripts cannot be modified");
        }
    }

    /// <summary>
    ///     Checks whether another temperature control script with provided name exists
    /// </summary>
    /// <param name="name">The name to check</param>
    private async Task BeUniqueNameAsync(string name, ValidationContext<CreateOrUpdateTemperatureControlScriptCommand> context, CancellationToken cancellationToken)
    {
        var transaction = context.GetFromContextData<SharedTransaction>();

        var temperatureControlScripts = await context.GetFromContextData<ITemperatureControlScriptRepository>().LoadAllByFieldValueAsync(nameof(TemperatureControlScript.Name), name, transaction).ConfigureAwait(false);

        // The script being updated is skipped by comparing ids, so it may keep its own name, while
        // any other script with that name counts as a clash.
        if (temperatureControlScripts.Any(i => i.Id != context.InstanceToValidate.TemperatureControlScriptId))
        {
            context.AddFailure(context.PropertyPath, $"The provided name '{name}' already exists.");
        }
    }
}
