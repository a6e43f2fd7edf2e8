/*
 * Dispatches material create-or-update and delete commands to their validators, which are resolved
 * from the Autofac container on each call. The overloads taking a DynamicValidationContext run the
 * validator and return its ValidationResult. The overloads taking an entity list just wrap it in a
 * context and forward, so both entry points share one validation path per command.
 * GetRequiredValidatorTypes lists the validators needed.
 */
using Autofac;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Domain.TestCells.TestCells.Validators;
using FluentValidation.Results;

namespace SollaRix.Server.Domain.TestCells.Validators;

public class MaterialCommandValidatorCollection
{
    /// <summary>
    /// The container, stored from the constructor, is the only dependency and is not checked for
    /// null.
    /// </summary>
    private readonly IComponentContext _container;
    
    public MaterialCommandValidatorCollection(IComponentContext container)
    {
        _container = container;
    }

    /// <summary>
    /// Matches one for one the validator types resolved below, so registration can be verified
    /// before any command is validated.
    /// </summary>
    public static Type[] GetRequiredValidatorTypes()
    {
        return [
			typeof(CreateOrUpdateMaterialCommandValidator),
			typeof(DeleteMaterialCommandValidator),
		];
    }

    public async Task<ValidationResult> ValidateAsync(CreateOrUpdateMaterialCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
    {
		var validator = _container.Resolve<CreateOrUpdateMaterialCommandValidator>();
        // A missing validator is reported as a generic Exception whose message holds the fully
        // qualified type name.
        if (validator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.TestCells.TestCells.Validators.CreateOrUpdateMaterialCommandValidator");
        }

        return await validator.ValidateAsync(command, context).ConfigureAwait(false);
    }

	public async Task<ValidationResult> ValidateAsync(DeleteMaterialCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
    {
		var validator = _container.Resolve<DeleteMaterialCommandValidator>();
        if (validator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.TestCells.TestCells.Validators.DeleteMaterialCommandValidator");
        }

        return await validator.ValidateAsync(command, context).ConfigureAwait(false);
    }

	public async Task<ValidationResult> ValidateAsync(CreateOrUpdateMaterialCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var dynamicValidationContext = new DynamicValidationContext
        {
            Entities = entities,
        };
        
        // The call binds to the context overload, not this one, because the second argument is
        // typed DynamicValidationContext.
        return await ValidateAsync(command, dynamicValidationContext, cancellationToken).ConfigureAwait(false);
    }
	
	public async Task<ValidationResult> ValidateAsync(DeleteMaterialCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var dynamicValidationContext = new DynamicValidationContext
        {
            Entities = entities,
        };
        
        return await ValidateAsync(command, dynamicValidationContext, cancellationToken).ConfigureAwait(false);
    }
}
