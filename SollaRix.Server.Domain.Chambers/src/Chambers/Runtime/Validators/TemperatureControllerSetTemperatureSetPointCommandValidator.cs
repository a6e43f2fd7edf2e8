/*
 * Validates a request to change a temperature controller's setpoint using state the caller puts in
 * the validation context data: the array of queued temperature requests and the controller's
 * TemperatureControlScript. A new setpoint is refused while any request is still queued. Its value
 * is also checked against the script's settings, which can yield a warning, a failure or nothing.
 */
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Requests;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Chambers.ChamberControlScripts;
using SollaRix.Server.Domain.Chambers.Models;
using SollaRix.Server.Utils.Server.Extensions;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;

namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators;

public class TemperatureControllerSetTemperatureSetPointCommandValidator :
    ContextAbstractValidator<TemperatureControllerSetTemperatureSetPointCommand, DynamicValidationContext>
{
    public TemperatureControllerSetTemperatureSetPointCommandValidator()
    {
        // NotEmpty rejects Guid.Empty, and the queue check reads only the context data, not the id
        // itself.
        RuleFor(x => x.TemperatureControllerId).NotEmpty().CustomAsync(CheckEmptyQueueAsync);
        RuleFor(x => x.SetPointTemperature).CustomAsync(CheckTemperatureInRangeAsync);
    }

    private Task CheckEmptyQueueAsync(Guid id, ValidationContext<TemperatureControllerSetTemperatureSetPointCommand> context, CancellationToken cancellationToken)
    {
        var queuedRequests = context.GetFromContextData<QueuedTemperatureRequest[]>();
        if (queuedRequests.Any())
        {
            context.AddFailure(context.PropertyPath, "There are still setpoint temperature requests in the queue.");
        }

        return Task.CompletedTask;
    }

    private Task CheckTemperatureInRangeAsync(double setPointTemperature, ValidationContext<TemperatureControllerSetTemperatureSetPointCommand> context, CancellationToken cancellationToken)
    {
        var temperatureControlScript = context.GetFromContextData<TemperatureControlScript>();

        // IsTemperatureOk returns a nullable (ok, message) pair: a null result or a null message
        // adds nothing, ok with a message adds only a warning, and not ok adds a failure.
        var t = temperatureControlScript.Settings.ToDto().IsTemperatureOk(setPointTemperature, temperatureControlScript.Name);
        if (t != null)
        {
            var (ok, message) = t.Value;
            if (message != null)
            {
                if (ok)
                {
                    context.AddWarning(context.PropertyPath, message);
                }
                else
                {
                    context.AddFailure(context.PropertyPath, message);
                }
            }
        }

        return Task.CompletedTask;
    }
}
