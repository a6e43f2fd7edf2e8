/*
 * Routes create-or-update and delete test cell commands, plus disassemble, to their validators,
 * which it resolves from an Autofac component context on every call. Each command type has two
 * overloads. One takes a ready DynamicValidationContext; the other wraps a list of entities in a
 * new context and hands off to the first. GetRequiredValidatorTypes names exactly the three
 * validator types these overloads resolve.
 */
using Autofac;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Experiments.Definition.Validators;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using FluentValidation.Results;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SollaRix.Server.Domain.Experiments.Validators;

/// <summary>
/// Provides a collection of test cell command validators, with helper methods
/// to simplify performing validation.
/// </summary>
public class TestCellCommandValidatorCollection
{
    #region Construction

    /// <summary>
    /// Initializes a new instance of the validator collection.
    /// </summary>
    /// <param name="container">The container.</param>
    public TestCellCommandValidatorCollection(IComponentContext container)
    {
        // The container is kept instead of validator instances, so each ValidateAsync call
        // resolves its validator only when it is made.
        _container = container;
    }

    #endregion Construction

    #region Methods

    /// <summary>
    /// Get an array of the required validators.
    /// </summary>
    /// <returns>An array of the required validator types.</returns>
    public static System.Type[] GetRequiredValidatorTypes() =>
        new System.Type[]
        {
            typeof(CreateOrUpdateTestCellCommandValidator),
            typeof(DeleteTestCellCommandValidator),
            typeof(DisassembleTestCellCommandValidator),
        };

    // CreateOrUpdate
    public async Task<ValidationResult> ValidateAsync(CreateOrUpdateTestCellCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
    {
        // The concrete validator class is resolved, not an interface, so that exact type must be
        // registered in the container.
        var validatorOfT = _container.Resolve<CreateOrUpdateTestCellCommandValidator>();
        // A null result becomes an exception naming the validator's full type, instead of failing
        // later on a null reference.
        if (validatorOfT is null)
        {
            throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Definition.Validators.CreateOrUpdateTestCellCommandValidator");
        }
        // The command and context go to the resolved validator, and its ValidationResult is
        // returned as is, so rule failures come back as data and are not thrown.
        return await validatorOfT.ValidateAsync(command, context).ConfigureAwait(false);
    }

    // Delete
    public async Task<ValidationResult> ValidateAsync(DeleteTestCellCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
    {
        // Same resolve-then-check pattern as the create-or-update overload, here for the delete
        // validator.
        var validatorOfT = _container.Resolve<DeleteTestCellCommandValidator>();
        if (validatorOfT is null)
        {
            throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Definition.Validators.DeleteTestCellCommandValidator");
        }
        return await validatorOfT.ValidateAsync(command, context).ConfigureAwait(false);
    }

    // Disassemble
    public async Task<ValidationResult> ValidateAsync(DisassembleTestCellCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
    {
        // Same pattern again, resolving the disassemble validator.
        var validatorOfT = _container.Resolve<DisassembleTestCellCommandValidator>();
        if (validatorOfT is null)
        {
            throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Definition.Validators.DisassembleTestCellCommandValidator");
        }
        return await validatorOfT.ValidateAsync(command, context).ConfigureAwait(false);
    }

    // CreateOrUpdate
    public async Task<ValidationResult> ValidateAsync(CreateOrUpdateTestCellCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        // The context is built fresh on every call with only Entities set, so nothing carries over
        // between calls.
        DynamicValidationContext context = new DynamicValidationContext { Entities = entities };
        // The argument is typed as DynamicValidationContext, so this picks the context overload,
        // which keeps resolution and the null check in one place.
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }

    // Delete
    public async Task<ValidationResult> ValidateAsync(DeleteTestCellCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        DynamicValidationContext context = new DynamicValidationContext { Entities = entities };
        // Delegates to the delete context overload.
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }

    // Disassemble
    public async Task<ValidationResult> ValidateAsync(DisassembleTestCellCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        DynamicValidationContext context = new DynamicValidationContext { Entities = entities };
        // Delegates to the disassemble context overload.
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }

    #endregion Methods

    #region Fields

    /// <summary>
    /// The service container.
    /// </summary>
    private readonly IComponentContext _container;

    #endregion Fields
}
