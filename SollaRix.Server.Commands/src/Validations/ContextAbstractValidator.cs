/*
 * Base for FluentValidation validators that need an extra context object. ValidateAsync attaches
 * the context to FluentValidation's validation context, and rules get it back with GetRootContext.
 * For a DynamicValidationContext, each entity is also stored in RootContextData under the names of
 * its runtime type, its interfaces and its base classes.
 */
using FluentValidation;
using FluentValidation.Results;
using System.Threading.Tasks;
using SollaRix.Server.Utils.Server.Validation;

namespace SollaRix.Server.Commands.Validations;

public abstract class ContextAbstractValidator<T, TContext> : AbstractValidator<T>, IElValidator<T, TContext>
    where T : class
    where TContext : class, IValidationContext
{
	protected TContext GetRootContext(FluentValidation.IValidationContext validationContext)
	{
		var root = validationContext.GetFromContextData<TContext>();
		// A missing context throws instead of being returned as null.
		if (root == null)
			throw new InvalidOperationException("Root context not found");

		return root;
	}

	public Task<ValidationResult> ValidateAsync(T entity, TContext context)
	{
		var validationContext = new ValidationContext<T>(entity);
		validationContext.SetOnContextData(context);
        
        // Add dynamic validation support
        if (context is DynamicValidationContext dynamicContext)
        {
            // Add all entities to root context data with type names
            foreach (var ent in dynamicContext.Entities)
            {
                // Keys are simple type names written with the indexer, so when two entities share
                // a type, interface or base class name, the later entity replaces the earlier one.
                var entityType = ent.GetType();
                
                // Add by runtime type name
                validationContext.RootContextData[entityType.Name] = ent;
                
                // Add by interface types
                var interfaces = entityType.GetInterfaces();
                foreach (var interfaceType in interfaces)
                {
                    validationContext.RootContextData[interfaceType.Name] = ent;
                }
                
                // Add by base types (useful for inheritance)
                var baseType = entityType.BaseType;
                // Walks up the base classes to, but not including, object.
                while (baseType != null && baseType != typeof(object))
                {
                    validationContext.RootContextData[baseType.Name] = ent;
                    baseType = baseType.BaseType;
                }
            }
        }
		
		return ValidateAsync(validationContext);
	}
}
