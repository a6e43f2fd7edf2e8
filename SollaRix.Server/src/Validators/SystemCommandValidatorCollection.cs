/*
 * Validates system commands (log level, factory reset, server restart, automatic update and its
 * pre-check) by resolving each command's validator from the Autofac container and running it with
 * a DynamicValidationContext. Every command has two ValidateAsync overloads: the context form does
 * the resolution and validation, while the entities form builds a context whose Entities is the
 * given list and delegates to it. GetRequiredValidatorTypes returns the five validator classes
 * these overloads resolve.
 */
using Autofac;
using SollaRix.Server.Domain.Systems.Contract.Logs;
using SollaRix.Server.Domain.Systems.Contract.Resets;
using SollaRix.Server.Domain.Systems.Contract.Systems;
using SollaRix.Server.Domain.Systems.Contract.Updates;
using SollaRix.Server.Commands.Validations;
using FluentValidation.Results;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Generic;


namespace SollaRix.Server.Validators;


public class SystemCommandValidatorCollection
{
    /// <summary>
    /// Component context kept for the lifetime of the collection; each ValidateAsync resolves a
    /// validator from it instead of holding one.
    /// </summary>
    private readonly IComponentContext _container;

    public SystemCommandValidatorCollection(IComponentContext container)
    {
        _container = container;
    }

    /// <summary>
    /// Five types, one per command overload pair below; the order of the array does not follow the
    /// order of the methods.
    /// </summary>
    public static Type[] GetRequiredValidatorTypes()
    {
        return [
            typeof(AutomaticUpdateCommandValidator),
            typeof(CheckAutomaticUpdatePossibleCommandValidator),
            typeof(FactoryResetCommandValidator),
            typeof(ServerRestartCommandValidator),
            typeof(SetLogLevelCommandValidator)
        ];
    }


    public async Task<ValidationResult> ValidateAsync(SetLogLevelCommand command,
        DynamicValidationContext context,
        CancellationToken cancellationToken = default)
    {
        // Resolution happens per call; Autofac throws ComponentNotRegisteredException before the
        // null check if the validator is not registered.
        var validator = _container.Resolve<SetLogLevelCommandValidator>();
        if (validator == null) throw new Exception("Missing validator global::SollaRix.Server.Validators.SetLogLevelCommandValidator");
        // The cancellationToken parameter is not passed here; the validator receives only the
        // command and context.
        var validationResult = await validator.ValidateAsync(command, context).ConfigureAwait(false);
        return validationResult;
    }

    public async Task<ValidationResult> ValidateAsync(FactoryResetCommand command,
        DynamicValidationContext context,
        CancellationToken cancellationToken = default)
    {
        // Factory reset goes through its own validator, resolved the same way as the others.
        var validator = _container.Resolve<FactoryResetCommandValidator>();
        if (validator == null) throw new Exception("Missing validator global::SollaRix.Server.Validators.FactoryResetCommandValidator");
        var validationResult = await validator.ValidateAsync(command, context).ConfigureAwait(false);
        return validationResult;
    }

    public async Task<ValidationResult> ValidateAsync(ServerRestartCommand command,
        DynamicValidationContext context,
        CancellationToken cancellationToken = default)
    {
        // Server restart validation resolves ServerRestartCommandValidator and returns its
        // ValidationResult unchanged.
        var validator = _container.Resolve<ServerRestartCommandValidator>();
        if (validator == null) throw new Exception("Missing validator global::SollaRix.Server.Validators.ServerRestartCommandValidator");
        var validationResult = await validator.ValidateAsync(command, context).ConfigureAwait(false);
        return validationResult;
    }

    public async Task<ValidationResult> ValidateAsync(AutomaticUpdateCommand command,
        DynamicValidationContext context,
        CancellationToken cancellationToken = default)
    {
        // Automatic update and its pre-check use separate validators, so each can apply different
        // rules.
        var validator = _container.Resolve<AutomaticUpdateCommandValidator>();
        if (validator == null) throw new Exception("Missing validator global::SollaRix.Server.Validators.AutomaticUpdateCommandValidator");
        var validationResult = await validator.ValidateAsync(command, context).ConfigureAwait(false);
        return validationResult;
    }

    public async Task<ValidationResult> ValidateAsync(CheckAutomaticUpdatePossibleCommand command,
        DynamicValidationContext context,
        CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<CheckAutomaticUpdatePossibleCommandValidator>();
        if (validator == null) throw new Exception("Missing validator global::SollaRix.Server.Validators.CheckAutomaticUpdatePossibleCommandValidator");
        var validationResult = await validator.ValidateAsync(command, context).ConfigureAwait(false);
        return validationResult;
    }

    /// <summary>
    /// Entry point for callers holding only an entities list: it becomes the Entities of a new
    /// DynamicValidationContext.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(SetLogLevelCommand command,
        IList<object> entities,
        CancellationToken cancellationToken = default)
    {
        var context = new DynamicValidationContext
        {
            Entities = entities
        };
        // Typed as DynamicValidationContext, so overload resolution picks the context form and the
        // call does not recurse.
        var validationResult = await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        return validationResult;
    }

    public async Task<ValidationResult> ValidateAsync(FactoryResetCommand command,
        IList<object> entities,
        CancellationToken cancellationToken = default)
    {
        var context = new DynamicValidationContext
        {
            Entities = entities
        };
        // Same wrapping for FactoryResetCommand; the list is used as the context's Entities.
        var validationResult = await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        return validationResult;
    }

    public async Task<ValidationResult> ValidateAsync(ServerRestartCommand command,
        IList<object> entities,
        CancellationToken cancellationToken = default)
    {
        var context = new DynamicValidationContext
        {
            Entities = entities
        };
        // Same wrapping for ServerRestartCommand.
        var validationResult = await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        return validationResult;
    }

    public async Task<ValidationResult> ValidateAsync(AutomaticUpdateCommand command,
        IList<object> entities,
        CancellationToken cancellationToken = default)
    {
        var context = new DynamicValidationContext
        {
            Entities = entities
        };
        // Same wrapping for AutomaticUpdateCommand.
        var validationResult = await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        return validationResult;
    }

    public async Task<ValidationResult> ValidateAsync(CheckAutomaticUpdatePossibleCommand command,
        IList<object> entities,
        CancellationToken cancellationToken = default)
    {
        var context = new DynamicValidationContext
        {
            Entities = entities
        };
        // Same wrapping for CheckAutomaticUpdatePossibleCommand.
        var validationResult = await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        return validationResult;
    }
}
