/*
 * Validates the two discovery commands, tester decoupling and tester search. Each is checked by
 * resolving its validator class from the Autofac container at call time and awaiting the result
 * against a DynamicValidationContext. Entity-list overloads wrap the list in a new context and
 * forward to the context overloads, so every path ends in the same resolve step.
 * GetRequiredValidatorTypes names both validator classes those overloads resolve.
 */
using Autofac;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Controller.Runtime.Validators;
using SollaRix.Server.Domain.Controllers.Contract.Discovery.Queries;
using FluentValidation.Results;

namespace SollaRix.Server.Domain.Controllers.Validators;

/// <summary>
/// The command types come from the Discovery.Queries namespace, and overloads bind by the static
/// type of the command passed in.
/// </summary>
public class DiscoveredControllerCommandValidatorCollection
{
    /// <summary>
    /// The only state. It is injected once and used to resolve a validator on each call.
    /// </summary>
    private readonly IComponentContext _container;

    public DiscoveredControllerCommandValidatorCollection(IComponentContext container)
    {
        _container = container;
    }

    /// <summary>
    /// Returns a fresh two-element array that matches, one to one, the classes resolved below. Both
    /// must be registered for the overloads to succeed.
    /// </summary>
    public static Type[] GetRequiredValidatorTypes()
    {
        return new[]
        {
            typeof(DecoupleTesterCommandValidator),
            typeof(SearchTesterCommandValidator)
        };
    }

    public async Task<ValidationResult> ValidateAsync(DecoupleTesterCommand command,
                                                         DynamicValidationContext              context,
                                                         CancellationToken                     cancellationToken = default)
    {
        var validator = _container.Resolve<DecoupleTesterCommandValidator>();
        // A null validator becomes an Exception carrying the validator's full type name, instead
        // of failing on the next line.
        if (validator == null)
        {
            throw new Exception(
                "Missing validator global::SollaRix.Server.Domain.Controller.Runtime.Validators.DecoupleTesterCommandValidator");
        }

        return await validator.ValidateAsync(command,
                                                      context).ConfigureAwait(false);
    }
    
    /// <summary>
    /// Same sequence for search commands. The result is whatever the resolved validator reports.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(SearchTesterCommand command,
                                                         DynamicValidationContext              context,
                                                         CancellationToken                     cancellationToken = default)
    {
        var validator = _container.Resolve<SearchTesterCommandValidator>();
        if (validator == null)
        {
            throw new Exception(
                "Missing validator global::SollaRix.Server.Domain.Controller.Runtime.Validators.SearchTesterCommandValidator");
        }

        return await validator.ValidateAsync(command,
                                                      context).ConfigureAwait(false);
    }

    /// <summary>
    /// Builds a new context whose only set member is Entities, then forwards the command and the
    /// cancellation token to the context overload.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(DecoupleTesterCommand command,
                                                         IList<object>                         entities,
                                                         CancellationToken                     cancellationToken = default)
    {
        var c = new DynamicValidationContext { Entities = entities };
        return await ValidateAsync(command,
                                   c,
                                   cancellationToken).ConfigureAwait(false);
    }
    
    /// <summary>
    /// Entity-list form for search commands. The list is passed through without a null check.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(SearchTesterCommand command,
                                                         IList<object>                         entities,
                                                         CancellationToken                     cancellationToken = default)
    {
        var c = new DynamicValidationContext { Entities = entities };
        return await ValidateAsync(command,
                                   c,
                                   cancellationToken).ConfigureAwait(false);
    }
}
