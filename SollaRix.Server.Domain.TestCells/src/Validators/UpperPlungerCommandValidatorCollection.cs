/*
 * Validates upper plunger create-or-update and delete commands through FluentValidation validators
 * fetched from the Autofac container. A caller can supply a full DynamicValidationContext or just
 * the entities. The latter builds a context around them and delegates, so resolving, null-checking
 * and running the validator happen in one place per command. GetRequiredValidatorTypes lists the
 * validators resolved there.
 */
using Autofac;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Domain.TestCells.TestCells.Validators;
using FluentValidation.Results;

namespace SollaRix.Server.Domain.TestCells.Validators;

public class UpperPlungerCommandValidatorCollection
{
    /// <summary>
    /// Stored from the constructor and queried on each ValidateAsync call; the class holds no other
    /// state.
    /// </summary>
    private readonly IComponentContext _container;
    
    public UpperPlungerCommandValidatorCollection(IComponentContext container)
    {
        _container = container;
    }

    /// <summary>
    /// Contains exactly the two validator types resolved below; a new array is built on every call.
    /// </summary>
    public static Type[] GetRequiredValidatorTypes()
    {
        return [
			typeof(CreateOrUpdateUpperPlungerCommandValidator),
			typeof(DeleteUpperPlungerCommandValidator),
		];
    }

    public async Task<ValidationResult> ValidateAsync(CreateOrUpdateUpperPlungerCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
    {
		var validator = _container.Resolve<CreateOrUpdateUpperPlungerCommandValidator>();
        // A null resolution raises a plain Exception naming the full validator type, so no
        // ValidationResult is produced.
        if (validator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.TestCells.TestCells.Validators.CreateOrUpdateUpperPlungerCommandValidator");
        }

        return await validator.ValidateAsync(command, context).ConfigureAwait(false);
    }

	public async Task<ValidationResult> ValidateAsync(DeleteUpperPlungerCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
    {
		var validator = _container.Resolve<DeleteUpperPlungerCommandValidator>();
        if (validator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.TestCells.TestCells.Validators.DeleteUpperPlungerCommandValidator");
        }

        return await validator.ValidateAsync(command, context).ConfigureAwait(false);
    }

	public async Task<ValidationResult> ValidateAsync(CreateOrUpdateUpperPlungerCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var dynamicValidationContext = new DynamicValidationContext
        {
            Entities = entities,
        };
        
        // This resolves to the context overload because of the argument's static type, so there is
        // no self-recursion.
        return await ValidateAsync(command, dynamicValidationContext, cancellationToken).ConfigureAwait(false);
    }
	
	public async Task<ValidationResult> ValidateAsync(DeleteUpperPlungerCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var dynamicValidationContext = new DynamicValidationContext
        {
            Entities = entities,
        };
        
        return await ValidateAsync(command, dynamicValidationContext, cancellationToken).ConfigureAwait(false);
    }
}
