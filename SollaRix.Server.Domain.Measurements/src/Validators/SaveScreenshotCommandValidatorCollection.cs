/*
 * Validates a SaveScreenshotCommand by resolving its validator from the Autofac container each
 * time it is called. The entities overload wraps the list in a new DynamicValidationContext and
 * delegates, so both entry points share the same resolution, null check and validation step.
 */
using Autofac;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Measurements.Contract.Outputs;
using SollaRix.Server.Domain.Measurements.DataViews.Validators;
using FluentValidation.Results;

namespace SollaRix.Server.Domain.Measurements.Validators;

public class SaveScreenshotCommandValidatorCollection
{
    private readonly IComponentContext _container;

    public SaveScreenshotCommandValidatorCollection(IComponentContext container)
    {
        _container = container;
    }

    /// <summary>
    /// Returns the one validator type needed here; it must match the type resolved in the context
    /// overload.
    /// </summary>
    public static Type[] GetRequiredValidatorTypes()
    {
        return new[]
        {
            typeof(SaveScreenshotCommandValidator)
        };
    }

    public async Task<ValidationResult> ValidateAsync(SaveScreenshotCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<SaveScreenshotCommandValidator>();
        if (validator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Measurements.DataViews.Validators.SaveScreenshotCommandValidator");
        }
        return await validator.ValidateAsync(command, context).ConfigureAwait(false);
    }

    /// <summary>
    /// Builds a context with only Entities set, so any other context data the validator reads is
    /// left at its default.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(SaveScreenshotCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
}
