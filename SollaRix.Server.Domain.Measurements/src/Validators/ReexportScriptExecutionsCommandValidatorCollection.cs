/*
 * Validates a ReexportScriptExecutionsCommand by resolving its single validator from the Autofac
 * container on each call and running it with a DynamicValidationContext. The entities overload
 * only wraps the list in a new context and delegates to the context overload, and
 * GetRequiredValidatorTypes reports that one validator type.
 */
using Autofac;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Measurements.Contract.Outputs;
using SollaRix.Server.Domain.Measurements.ScriptExecutions;
using FluentValidation.Results;

namespace SollaRix.Server.Domain.Measurements.Validators;

public class ReexportScriptExecutionsCommandValidatorCollection
{
    private readonly IComponentContext _container;

    public ReexportScriptExecutionsCommandValidatorCollection(IComponentContext container)
    {
        _container = container;
    }

    public static Type[] GetRequiredValidatorTypes()
    {
        return new[]
        {
            typeof(ReexportScriptExecutionsCommandValidator)
        };
    }

    public async Task<ValidationResult> ValidateAsync(ReexportScriptExecutionsCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<ReexportScriptExecutionsCommandValidator>();
        // A null from the container raises an Exception naming the validator; an unregistered type
        // makes Resolve throw before this check is reached.
        if (validator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Measurements.ScriptExecutions.ReexportScriptExecutionsCommandValidator");
        }
        return await validator.ValidateAsync(command, context).ConfigureAwait(false);
    }

    public async Task<ValidationResult> ValidateAsync(ReexportScriptExecutionsCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
}
