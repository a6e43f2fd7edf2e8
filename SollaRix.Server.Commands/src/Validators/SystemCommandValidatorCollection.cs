/*
 * Runs the SystemCommandValidator resolved from an Autofac container against a SystemCommand. It
 * takes either a ready DynamicValidationContext or a list of entities, which it wraps in one.
 */
using Autofac;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Commands.Validations;
using FluentValidation.Results;

namespace SollaRix.Server.Commands.Validators;

public class SystemCommandValidatorCollection 
{
    private readonly IComponentContext _container;

    public SystemCommandValidatorCollection(IComponentContext container)
    {
        _container = container;
    }

    /// <summary>
    /// Lists the validator types this class resolves, so they must be registered in the container.
    /// </summary>
    public static Type[] GetRequiredValidatorTypes()
    {
        return new Type[]
        {
            typeof(SystemCommandValidator)
        };
    }
    
    public async Task<ValidationResult> ValidateAsync(SystemCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<SystemCommandValidator>();
        if (validator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Commands.Validations.SystemCommandValidator");
        }
        
        return await validator.ValidateAsync(command, context).ConfigureAwait(false);
	}

    public async Task<ValidationResult> ValidateAsync(SystemCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {	
		// The entities are wrapped so the validator can find each one by its type, interface and
		// base class names.
		var context = new DynamicValidationContext(){ Entities = entities };
		return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
}
