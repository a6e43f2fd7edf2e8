/*
 * Validates a RestartScriptExecutionsCommand through one validator resolved from the Autofac
 * container per call. Callers pass either a DynamicValidationContext directly or a list of
 * entities, which the second overload wraps in a fresh context before delegating to the first.
 */
using Autofac;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Measurements.Contract.Outputs;
using SollaRix.Server.Domain.Measurements.ScriptExecutions;
using FluentValidation.Results;

namespace SollaRix.Server.Domain.Measurements.Validators;

public class RestartScriptExecutionsCommandValidatorCollection
{
    private readonly IComponentContext _container;

    public RestartScriptExecutionsCommandValidatorCollection(IComponentContext container)
    {
        _container = container;
    }

    /// <summary>
    /// Reports the single validator type this class resolves, matching the type used in the context
    /// overload below.
    /// </summary>
    public static Type[] GetRequiredValidatorTypes()
    {
        return new[]
        {
            typeof(RestartScriptExecutionsCommandValidator)
        };
    }

    public async Task<ValidationResult> ValidateAsync(RestartScriptExecutionsCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<RestartScriptExecutionsCommandValidator>();
        // A null result from the container stops validation with an Exception whose message names
        // the missing validator.
        if (validator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Measurements.ScriptExecutions.RestartScriptExecutionsCommandValidator");
        }
        return await validator.ValidateAsync(command, context).ConfigureAwait(false);
    }

    public async Task<ValidationResult> ValidateAsync(RestartScriptExecutionsCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
}
