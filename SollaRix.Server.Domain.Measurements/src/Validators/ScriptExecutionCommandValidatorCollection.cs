/*
 * Validates two chart template commands by resolving the matching validator from the Autofac
 * container on each call and running it with a DynamicValidationContext. The overloads that take
 * an entity list build that context from the given entities, then delegate to the overloads that
 * take a context. GetRequiredValidatorTypes names exactly the two validator types resolved here.
 */
#nullable enable

using Autofac;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Measurements.Contract.DataViews.Requests;
using SollaRix.Server.Domain.Measurements.Contract.Templates.Requests;
using SollaRix.Server.Domain.Measurements.Charts.Validators;
using SollaRix.Server.Domain.Measurements.Templates;
using FluentValidation.Results;

namespace SollaRix.Server.Domain.Measurements.Validators;

public class ScriptExecutionCommandValidatorCollection
{
    private readonly IComponentContext _container;

    public ScriptExecutionCommandValidatorCollection(IComponentContext container)
    {
        _container = container;
    }

    /// <summary>
    /// Lists the two validator types that the ValidateAsync overloads resolve from the container.
    /// </summary>
    public static Type[] GetRequiredValidatorTypes()
    {
        return [typeof(ApplyAsTemplateToChartsCommandValidator)
              , typeof(CreateOrUpdateChartsTemplateCommandValidator)];
    }

    
    
    /// <summary>
    /// Resolves a validator from the container on every call and runs it against the command with
    /// the given context.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(ApplyAsTemplateToChartsCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<ApplyAsTemplateToChartsCommandValidator>();
        
        if (validator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Measurements.Charts.Validators.ApplyAsTemplateToChartsCommandValidator");
        }

        return await validator.ValidateAsync(command, context).ConfigureAwait(false);
    }
    
    
    
    public async Task<ValidationResult> ValidateAsync(CreateOrUpdateChartsTemplateCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<CreateOrUpdateChartsTemplateCommandValidator>();
        
        if (validator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Measurements.Templates.CreateOrUpdateChartsTemplateCommandValidator");
        }

        return await validator.ValidateAsync(command, context).ConfigureAwait(false);
    }
    
    


    /// <summary>
    /// Wraps the entity list, which may be null, in a new DynamicValidationContext and validates
    /// through the overload that takes a context.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(ApplyAsTemplateToChartsCommand command, IList<object>? entities, CancellationToken cancellationToken = default)
    {
        var context = new DynamicValidationContext() { Entities = entities };

        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
    
    
    public async Task<ValidationResult> ValidateAsync(CreateOrUpdateChartsTemplateCommand command, IList<object>? entities, CancellationToken cancellationToken = default)
    {
        var context = new DynamicValidationContext() { Entities = entities };

        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
}
