/*
 * Dispatches script command validation to a per-command validator resolved from the Autofac
 * container on every call. Each command type has two overloads. The one taking a plain entities
 * list wraps it in a DynamicValidationContext and forwards to the one taking a context, which
 * resolves the matching validator and runs it. Callers such as the script import and duplicate
 * handlers pass their transaction and repositories as those entities, which lets the validators
 * consult stored data. Overload choice follows the static type of the command argument.
 */
namespace SollaRix.Server.Domain.Scripts.Validators;

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Scripts.Contract.Requests;
using FluentValidation.Results;
using global::Autofac;

public class ScriptCommandValidatorCollection
{
    /// <summary>
    /// Queried on every call, so each validator's lifetime follows its container registration.
    /// </summary>
    private readonly IComponentContext _container;

    public ScriptCommandValidatorCollection(
        IComponentContext container)
    {
        _container = container;
    }

    /// <summary>
    /// Lists the four validator types the overloads below resolve. A type missing from the
    /// container makes its Resolve call fail.
    /// </summary>
    public static Type[] GetRequiredValidatorTypes()
    {
        return new Type[]
        {
            typeof(global::SollaRix.Server.Domain.Scripts.Scripts.Validators.CreateOrUpdateScriptCommandValidator),
            typeof(global::SollaRix.Server.Domain.Scripts.Scripts.Validators.DeleteScriptCommandValidator),
            typeof(global::SollaRix.Server.Domain.Scripts.Scripts.Validators.DuplicateScriptCommandValidator),
            typeof(global::SollaRix.Server.Domain.Scripts.Scripts.Validators.ImportScriptCommandValidator),
        };
    }

    /// <summary>
    /// Runs the resolved validator against the command, with the context carrying the entities.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(
        CreateOrUpdateScriptCommand command,
        DynamicValidationContext context,
        CancellationToken cancellationToken = default)
    {
        // Autofac's Resolve throws when the type is not registered.
        var validator = _container.Resolve<global::SollaRix.Server.Domain.Scripts.Scripts.Validators.CreateOrUpdateScriptCommandValidator>();
        if (validator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Scripts.Scripts.Validators.CreateOrUpdateScriptCommandValidator");
        }

        return await validator.ValidateAsync(command, context).ConfigureAwait(false);
    }

    /// <summary>
    /// Same resolve-and-run steps as the overload above, for delete commands.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(
        DeleteScriptCommand command,
        DynamicValidationContext context,
        CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<global::SollaRix.Server.Domain.Scripts.Scripts.Validators.DeleteScriptCommandValidator>();
        if (validator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Scripts.Scripts.Validators.DeleteScriptCommandValidator");
        }

        return await validator.ValidateAsync(command, context).ConfigureAwait(false);
    }

    /// <summary>
    /// Same steps for duplicate commands. The duplicate handler's entities also include the
    /// experiment cross-domain service.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(
        DuplicateScriptCommand command,
        DynamicValidationContext context,
        CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<global::SollaRix.Server.Domain.Scripts.Scripts.Validators.DuplicateScriptCommandValidator>();
        if (validator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Scripts.Scripts.Validators.DuplicateScriptCommandValidator");
        }

        return await validator.ValidateAsync(command, context).ConfigureAwait(false);
    }

    /// <summary>
    /// Same steps for import commands. The import handler's entities are the transaction and the
    /// script repository.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(
        ImportScriptCommand command,
        DynamicValidationContext context,
        CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<global::SollaRix.Server.Domain.Scripts.Scripts.Validators.ImportScriptCommandValidator>();
        if (validator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Scripts.Scripts.Validators.ImportScriptCommandValidator");
        }

        return await validator.ValidateAsync(command, context).ConfigureAwait(false);
    }

    /// <summary>
    /// Wraps the caller's list in a new context without copying it, then forwards the cancellation
    /// token to the typed overload.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(
        CreateOrUpdateScriptCommand command,
        IList<object> entities,
        CancellationToken cancellationToken = default)
    {
        var context = new DynamicValidationContext { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Same wrapping for delete commands.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(
        DeleteScriptCommand command,
        IList<object> entities,
        CancellationToken cancellationToken = default)
    {
        var context = new DynamicValidationContext { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Same wrapping for duplicate commands.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(
        DuplicateScriptCommand command,
        IList<object> entities,
        CancellationToken cancellationToken = default)
    {
        var context = new DynamicValidationContext { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Same wrapping for import commands, which is the overload the import handler calls.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(
        ImportScriptCommand command,
        IList<object> entities,
        CancellationToken cancellationToken = default)
    {
        var context = new DynamicValidationContext { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
}
