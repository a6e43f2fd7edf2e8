/*
 * Routes test cell create-or-update, delete and disassemble commands to validators resolved from
 * an Autofac container. Each of the three commands has a DynamicValidationContext overload, which
 * resolves its validator, throws on a null result and returns the awaited ValidationResult. Each
 * also has an entity-list overload, which wraps the list in a new context and forwards to the
 * first. GetRequiredValidatorTypes reports the three validator types involved.
 */
using Autofac;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Domain.TestCells.TestCells.Validators;
using FluentValidation.Results;

namespace SollaRix.Server.Domain.TestCells.Validators;

public class TestCellCommandValidatorCollection
{
    /// <summary>
    /// The only field; all three command paths read it to resolve their validator on every call.
    /// </summary>
    private readonly IComponentContext _container;
    
    public TestCellCommandValidatorCollection(IComponentContext container)
    {
        _container = container;
    }

    /// <summary>
    /// Returns three types, one per command overload below. The create-or-update validator's type
    /// name has no Command suffix, unlike the others, and is listed as it stands.
    /// </summary>
    public static Type[] GetRequiredValidatorTypes()
    {
        return [
			typeof(CreateOrUpdateTestCellValidator),
			typeof(DeleteTestCellCommandValidator),
			typeof(DisassembleTestCellCommandValidator),
		];
    }

    public async Task<ValidationResult> ValidateAsync(CreateOrUpdateTestCellCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
    {
		// The type resolved here is CreateOrUpdateTestCellValidator, the same type
		// GetRequiredValidatorTypes lists first.
		var validator = _container.Resolve<CreateOrUpdateTestCellValidator>();
        if (validator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.TestCells.TestCells.Validators.CreateOrUpdateTestCellValidator");
        }

        return await validator.ValidateAsync(command, context).ConfigureAwait(false);
    }

	public async Task<ValidationResult> ValidateAsync(DeleteTestCellCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
    {
		var validator = _container.Resolve<DeleteTestCellCommandValidator>();
        if (validator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.TestCells.TestCells.Validators.DeleteTestCellCommandValidator");
        }

        return await validator.ValidateAsync(command, context).ConfigureAwait(false);
    }

	public async Task<ValidationResult> ValidateAsync(DisassembleTestCellCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
    {
		// The disassemble command follows the same resolve, null check and await path as
		// create-or-update and delete, with its own validator type.
		var validator = _container.Resolve<DisassembleTestCellCommandValidator>();
        if (validator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.TestCells.TestCells.Validators.DisassembleTestCellCommandValidator");
        }

        // ConfigureAwait(false) avoids resuming on the caller's synchronization context after
        // validation completes.
        return await validator.ValidateAsync(command, context).ConfigureAwait(false);
    }

	public async Task<ValidationResult> ValidateAsync(CreateOrUpdateTestCellCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var dynamicValidationContext = new DynamicValidationContext
        {
            Entities = entities,
        };
        
        return await ValidateAsync(command, dynamicValidationContext, cancellationToken).ConfigureAwait(false);
    }
	
	public async Task<ValidationResult> ValidateAsync(DeleteTestCellCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var dynamicValidationContext = new DynamicValidationContext
        {
            Entities = entities,
        };
        
        return await ValidateAsync(command, dynamicValidationContext, cancellationToken).ConfigureAwait(false);
    }

	public async Task<ValidationResult> ValidateAsync(DisassembleTestCellCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        // As with the other two list overloads, only Entities is set, and the same list instance
        // is handed on inside the new context.
        var dynamicValidationContext = new DynamicValidationContext
        {
            Entities = entities,
        };
        
        // Overload resolution picks the DynamicValidationContext variant here, so the disassemble
        // validator is resolved and run there.
        return await ValidateAsync(command, dynamicValidationContext, cancellationToken).ConfigureAwait(false);
    }
}
