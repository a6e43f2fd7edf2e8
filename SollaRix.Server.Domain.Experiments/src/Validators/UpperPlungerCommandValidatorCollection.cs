/*
 * Routes create-or-update and delete upper plunger commands to their validators, which it resolves
 * from an Autofac component context at call time. For each command, one overload takes a
 * DynamicValidationContext directly. The other builds that context from a list of entities and
 * forwards to it. GetRequiredValidatorTypes lists the two validator types resolved here.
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
/// Provides a collection of upper plunger command validators, with helper methods
/// to simplify performing validation.
/// </summary>
public class UpperPlungerCommandValidatorCollection
{
    #region Construction

    /// <summary>
    /// Initializes a new instance of the validator collection.
    /// </summary>
    /// <param name="container">The container.</param>
    public UpperPlungerCommandValidatorCollection(IComponentContext container)
    {
        // Only the container is stored; validators are looked up per call, not cached here.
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
            typeof(CreateOrUpdateUpperPlungerCommandValidator),
            typeof(DeleteUpperPlungerCommandValidator)
        };

    // CreateOrUpdate
    public async Task<ValidationResult> ValidateAsync(CreateOrUpdateUpperPlungerCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
    {
        // Resolves the concrete create-or-update validator class, which must be registered under
        // that exact type.
        var validatorOfT = _container.Resolve<CreateOrUpdateUpperPlungerCommandValidator>();
        // On a null result, this throws an exception whose message names the full validator type.
        if (validatorOfT is null)
        {
            throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Definition.Validators.CreateOrUpdateUpperPlungerCommandValidator");
        }
        // The validator's ValidationResult is returned unchanged, with any rule failures inside
        // it.
        return await validatorOfT.ValidateAsync(command, context).ConfigureAwait(false);
    }

    // Delete
    public async Task<ValidationResult> ValidateAsync(DeleteUpperPlungerCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
    {
        // Same lookup and null guard for the delete validator.
        var validatorOfT = _container.Resolve<DeleteUpperPlungerCommandValidator>();
        if (validatorOfT is null)
        {
            throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Definition.Validators.DeleteUpperPlungerCommandValidator");
        }
        return await validatorOfT.ValidateAsync(command, context).ConfigureAwait(false);
    }

    // CreateOrUpdate
    public async Task<ValidationResult> ValidateAsync(CreateOrUpdateUpperPlungerCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        // A new context holding just the given entities is created for each call.
        DynamicValidationContext context = new DynamicValidationContext { Entities = entities };
        // The context-typed argument selects the create-or-update context overload above.
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }

    // Delete
    public async Task<ValidationResult> ValidateAsync(DeleteUpperPlungerCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        DynamicValidationContext context = new DynamicValidationContext { Entities = entities };
        // Forwards to the delete context overload.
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
