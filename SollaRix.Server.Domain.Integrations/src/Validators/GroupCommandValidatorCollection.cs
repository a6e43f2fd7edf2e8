/*
 * Resolves the FluentValidation validator for each of three integration commands from an Autofac
 * component context and runs it. Each context-taking ValidateAsync overload resolves its validator
 * again on every call, so the validator's lifetime follows the container registration. The
 * overloads that take an entity list only wrap that list in a DynamicValidationContext and then
 * call the matching context overload. GetRequiredValidatorTypes lists the same three validator
 * types the overloads resolve, so callers can see which types the container must supply.
 */
namespace SollaRix.Server.Domain.Integrations.Validators;

using Autofac;

public class GroupCommandValidatorCollection
{
    /// <summary>
    /// The container is kept for the object's lifetime and queried at each validation, not at
    /// construction, so a type that cannot be resolved only shows up when that command is first
    /// validated.
    /// </summary>
    private readonly Autofac.IComponentContext _container;
    public GroupCommandValidatorCollection(Autofac.IComponentContext container) { _container = container; }
    /// <summary>
    /// Static and independent of the container. It is kept in step with the context-taking
    /// overloads, so adding an overload for a new command means adding its validator type here as
    /// well.
    /// </summary>
    public static System.Type[] GetRequiredValidatorTypes() => new[] { typeof(AddExperimentCellIntegrationCommandValidator), typeof(CreateOrUpdateGroupIntegrationCommandValidator), typeof(DeleteExperimentCellGroupIntegrationCommandValidator) };
    public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(SollaRix.Server.Domain.Integrations.Contract.Commands.AddExperimentCellIntegrationCommand command, SollaRix.Server.Commands.Validations.DynamicValidationContext context, System.Threading.CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<AddExperimentCellIntegrationCommandValidator>();
        // Throws a plain exception naming the validator type if resolution yields null, so
        // validation never goes ahead without a validator.
        if (validator is null) throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Integrations.Validators.AddExperimentCellIntegrationCommandValidator");
        // The validator's result is returned as it is; this class adds or removes no errors.
        return await validator.ValidateAsync(command, context).ConfigureAwait(false);
    }
    public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(SollaRix.Server.Domain.Integrations.Contract.Commands.CreateOrUpdateGroupIntegrationCommand command, SollaRix.Server.Commands.Validations.DynamicValidationContext context, System.Threading.CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<CreateOrUpdateGroupIntegrationCommandValidator>();
        if (validator is null) throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Integrations.Validators.CreateOrUpdateGroupIntegrationCommandValidator");
        return await validator.ValidateAsync(command, context).ConfigureAwait(false);
    }
    public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(SollaRix.Server.Domain.Integrations.Contract.Commands.DeleteExperimentCellGroupIntegrationCommand command, SollaRix.Server.Commands.Validations.DynamicValidationContext context, System.Threading.CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<DeleteExperimentCellGroupIntegrationCommandValidator>();
        if (validator is null) throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Integrations.Validators.DeleteExperimentCellGroupIntegrationCommandValidator");
        return await validator.ValidateAsync(command, context).ConfigureAwait(false);
    }
    /// <summary>
    /// Convenience overload for callers that only have entities: the new context gets just the
    /// Entities list, and every other context property keeps its default.
    /// </summary>
    public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(SollaRix.Server.Domain.Integrations.Contract.Commands.AddExperimentCellIntegrationCommand command, System.Collections.Generic.IList<object> entities, System.Threading.CancellationToken cancellationToken = default)
    {
        var context = new SollaRix.Server.Commands.Validations.DynamicValidationContext { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
    public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(SollaRix.Server.Domain.Integrations.Contract.Commands.CreateOrUpdateGroupIntegrationCommand command, System.Collections.Generic.IList<object> entities, System.Threading.CancellationToken cancellationToken = default)
    {
        var context = new SollaRix.Server.Commands.Validations.DynamicValidationContext { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
    public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(SollaRix.Server.Domain.Integrations.Contract.Commands.DeleteExperimentCellGroupIntegrationCommand command, System.Collections.Generic.IList<object> entities, System.Threading.CancellationToken cancellationToken = default)
    {
        var context = new SollaRix.Server.Commands.Validations.DynamicValidationContext { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
}
