/*
 * Routes validation of experiment request objects to per-command validators resolved from an
 * Autofac container. Each command type has two ValidateAsync overloads. One takes a
 * DynamicValidationContext, resolves the matching validator from the stored IComponentContext and
 * awaits it. The other wraps a list of entities in a new context and forwards to the first.
 * GetRequiredValidatorTypes is static and lists the validator types that must be registered for
 * those lookups to succeed. The container is the only shared state, and every call resolves its
 * validator again, so validator lifetime follows the container registration.
 */
using Autofac;

namespace SollaRix.Server.Domain.Experiments.Contract.Validators;

/// <summary>
/// Holds no state beyond the container reference, so one instance can serve many calls. The
/// command's compile-time type alone picks which overload, and so which validator, runs.
/// </summary>
public class ExperimentCommandValidatorCollection
{
    /// <summary>
    /// Component context used for every validator lookup; being readonly, it stays the one passed
    /// to the constructor for the object's whole life.
    /// </summary>
    private readonly IComponentContext _container;
    /// <summary>
    /// Stores the container without checking it, so a null container is not rejected here and any
    /// failure shows up only at the first ValidateAsync call.
    /// </summary>
    public ExperimentCommandValidatorCollection(IComponentContext container)
    {
        _container = container;
    }

    /// <summary>
    /// Builds a new array on each call, so a caller may change the returned array without affecting
    /// later calls. It holds 21 validator types sorted by name, one for each command type that has
    /// ValidateAsync overloads below.
    /// </summary>
    public static Type[] GetRequiredValidatorTypes()
    {
        // Keep this list in step with the overloads below: each entry matches exactly one Resolve
        // call, and a validator added there but not here leaves that type out of this list.
        return new[] {
                        typeof(AddBestEffortExperimentCellCommandValidator),
                        typeof(AddExperimentCellCommandValidator),
                        typeof(ChangeExperimentCellsCompositionCommandValidator),
                        typeof(CreateOrUpdateExperimentCellGroupCommandValidator),
                        typeof(CreateOrUpdateExperimentCommandValidator),
                        typeof(DeleteExperimentCellGroupCommandValidator),
                        typeof(DeleteExperimentCommandValidator),
                        typeof(DeleteExperimentScriptCommandValidator),
                        typeof(DuplicateExperimentCellGroupCommandValidator),
                        typeof(DuplicateExperimentCommandValidator),
                        typeof(ExecuteLuaDuringScriptExecutionCommandValidator),
                        typeof(FreeExperimentCellEarlyCommandValidator),
                        typeof(MoveExperimentScriptDownCommandValidator),
                        typeof(MoveExperimentScriptUpCommandValidator),
                        typeof(PauseExperimentCommandValidator),
                        typeof(RemoveExperimentCellCommandValidator),
                        typeof(ResumeExperimentCommandValidator),
                        typeof(SetExperimentScriptStartTemperatureCommandValidator),
                        typeof(StartExperimentCommandValidator),
                        typeof(StopExperiment2CommandValidator),
                        typeof(StopExperimentCommandValidator)
                    };
    }

    /// <summary>
    /// Resolves the validator from the container and awaits it with ConfigureAwait(false), so the
    /// continuation does not resume on the caller's synchronization context. The validator's result
    /// is returned unchanged.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(ExecuteLuaDuringScriptExecutionCommand command, Commands.Validations.DynamicValidationContext? context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<ExecuteLuaDuringScriptExecutionCommandValidator>() ?? throw new Exception($"Missing validator global::SollaRix.Server.Domain.Experiments.Contract.Validators.ExecuteLuaDuringScriptExecutionCommandValidator");
        return (await validator.ValidateAsync(command, context).ConfigureAwait(false));
    }
    /// <summary>
    /// If the validator cannot be resolved, the exception is not caught here and reaches whoever
    /// called this overload.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(PauseExperimentCommand command, Commands.Validations.DynamicValidationContext? context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<PauseExperimentCommandValidator>() ?? throw new Exception($"Missing validator global::SollaRix.Server.Domain.Experiments.Contract.Validators.PauseExperimentCommandValidator");
        return (await validator.ValidateAsync(command, context).ConfigureAwait(false));
    }
    /// <summary>
    /// The context may be null. It is handed to the validator as is, so what happens without
    /// entities is decided by that validator.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.AddBestEffortExperimentCellCommand command, Commands.Validations.DynamicValidationContext? context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<AddBestEffortExperimentCellCommandValidator>() ?? throw new Exception($"Missing validator global::SollaRix.Server.Domain.Experiments.Contract.Validators.AddBestEffortExperimentCellCommandValidator");
        return (await validator.ValidateAsync(command, context).ConfigureAwait(false));
    }
    /// <summary>
    /// Chosen when the command's compile-time type is AddExperimentCellCommand. Its cell id and
    /// flags have setters, so set them before calling, since the validator reads them during
    /// validation.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.AddExperimentCellCommand command, Commands.Validations.DynamicValidationContext? context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<AddExperimentCellCommandValidator>() ?? throw new Exception($"Missing validator global::SollaRix.Server.Domain.Experiments.Contract.Validators.AddExperimentCellCommandValidator");
        return (await validator.ValidateAsync(command, context).ConfigureAwait(false));
    }
    /// <summary>
    /// Same shape as its neighbours: one lookup and one awaited validation, with no extra checks on
    /// the command. A null command goes straight to the validator.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.ChangeExperimentCellsCompositionCommand command, Commands.Validations.DynamicValidationContext? context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<ChangeExperimentCellsCompositionCommandValidator>() ?? throw new Exception($"Missing validator global::SollaRix.Server.Domain.Experiments.Contract.Validators.ChangeExperimentCellsCompositionCommandValidator");
        return (await validator.ValidateAsync(command, context).ConfigureAwait(false));
    }
    /// <summary>
    /// The fully qualified type name in the fallback message makes the exception text point at the
    /// exact validator class even when several share a short name.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.CreateOrUpdateExperimentCellGroupCommand command, Commands.Validations.DynamicValidationContext? context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<CreateOrUpdateExperimentCellGroupCommandValidator>() ?? throw new Exception($"Missing validator global::SollaRix.Server.Domain.Experiments.Contract.Validators.CreateOrUpdateExperimentCellGroupCommandValidator");
        return (await validator.ValidateAsync(command, context).ConfigureAwait(false));
    }
    /// <summary>
    /// Resolve is called on every invocation rather than cached in a field. Because of that, a
    /// validator's dependencies are supplied by the container each time according to its
    /// registration.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.CreateOrUpdateExperimentCommand command, Commands.Validations.DynamicValidationContext? context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<CreateOrUpdateExperimentCommandValidator>() ?? throw new Exception($"Missing validator global::SollaRix.Server.Domain.Experiments.Contract.Validators.CreateOrUpdateExperimentCommandValidator");
        return (await validator.ValidateAsync(command, context).ConfigureAwait(false));
    }
    /// <summary>
    /// The context object passed here is the same one the validator receives, so anything the
    /// validator stores in it can be seen by the caller afterwards.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.DeleteExperimentCellGroupCommand command, Commands.Validations.DynamicValidationContext? context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<DeleteExperimentCellGroupCommandValidator>() ?? throw new Exception($"Missing validator global::SollaRix.Server.Domain.Experiments.Contract.Validators.DeleteExperimentCellGroupCommandValidator");
        return (await validator.ValidateAsync(command, context).ConfigureAwait(false));
    }
    /// <summary>
    /// A command held in a BaseCommand-typed variable matches none of these overloads and does not
    /// compile. Only the concrete request types select a validator.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.DeleteExperimentCommand command, Commands.Validations.DynamicValidationContext? context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<DeleteExperimentCommandValidator>() ?? throw new Exception($"Missing validator global::SollaRix.Server.Domain.Experiments.Contract.Validators.DeleteExperimentCommandValidator");
        return (await validator.ValidateAsync(command, context).ConfigureAwait(false));
    }
    /// <summary>
    /// The awaited validator call is wrapped in parentheses only for grouping. The returned value
    /// is the validator's own ValidationResult object.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.DeleteExperimentScriptCommand command, Commands.Validations.DynamicValidationContext? context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<DeleteExperimentScriptCommandValidator>() ?? throw new Exception($"Missing validator global::SollaRix.Server.Domain.Experiments.Contract.Validators.DeleteExperimentScriptCommandValidator");
        return (await validator.ValidateAsync(command, context).ConfigureAwait(false));
    }
    /// <summary>
    /// Mirrors the entry for DuplicateExperimentCellGroupCommandValidator in
    /// GetRequiredValidatorTypes. Removing one without the other leaves the two out of step.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.DuplicateExperimentCellGroupCommand command, Commands.Validations.DynamicValidationContext? context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<DuplicateExperimentCellGroupCommandValidator>() ?? throw new Exception($"Missing validator global::SollaRix.Server.Domain.Experiments.Contract.Validators.DuplicateExperimentCellGroupCommandValidator");
        return (await validator.ValidateAsync(command, context).ConfigureAwait(false));
    }
    /// <summary>
    /// Exceptions thrown by the validator itself propagate through the await unchanged. This
    /// overload adds no wrapping or logging.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.DuplicateExperimentCommand command, Commands.Validations.DynamicValidationContext? context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<DuplicateExperimentCommandValidator>() ?? throw new Exception($"Missing validator global::SollaRix.Server.Domain.Experiments.Contract.Validators.DuplicateExperimentCommandValidator");
        return (await validator.ValidateAsync(command, context).ConfigureAwait(false));
    }
    /// <summary>
    /// Nothing is done after validation: the result is passed straight back, and any decision based
    /// on it is left to the caller.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.FreeExperimentCellEarlyCommand command, Commands.Validations.DynamicValidationContext? context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<FreeExperimentCellEarlyCommandValidator>() ?? throw new Exception($"Missing validator global::SollaRix.Server.Domain.Experiments.Contract.Validators.FreeExperimentCellEarlyCommandValidator");
        return (await validator.ValidateAsync(command, context).ConfigureAwait(false));
    }
    /// <summary>
    /// A lookup failure happens before any validation rule runs, so no partial result is produced
    /// in that case.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.MoveExperimentScriptDownCommand command, Commands.Validations.DynamicValidationContext? context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<MoveExperimentScriptDownCommandValidator>() ?? throw new Exception($"Missing validator global::SollaRix.Server.Domain.Experiments.Contract.Validators.MoveExperimentScriptDownCommandValidator");
        return (await validator.ValidateAsync(command, context).ConfigureAwait(false));
    }
    /// <summary>
    /// The Up and Down script-move commands use separate validator types and separate overloads, so
    /// each can carry its own rules.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.MoveExperimentScriptUpCommand command, Commands.Validations.DynamicValidationContext? context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<MoveExperimentScriptUpCommandValidator>() ?? throw new Exception($"Missing validator global::SollaRix.Server.Domain.Experiments.Contract.Validators.MoveExperimentScriptUpCommandValidator");
        return (await validator.ValidateAsync(command, context).ConfigureAwait(false));
    }
    /// <summary>
    /// Chosen only for the RemoveExperimentCellCommand type. The context, including a null one,
    /// goes to the validator unchanged.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.RemoveExperimentCellCommand command, Commands.Validations.DynamicValidationContext? context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<RemoveExperimentCellCommandValidator>() ?? throw new Exception($"Missing validator global::SollaRix.Server.Domain.Experiments.Contract.Validators.RemoveExperimentCellCommandValidator");
        return (await validator.ValidateAsync(command, context).ConfigureAwait(false));
    }
    /// <summary>
    /// Each call depends on the container's current registrations. A registration replaced in the
    /// container is picked up without changing this class.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.SetExperimentScriptStartTemperatureCommand command, Commands.Validations.DynamicValidationContext? context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<SetExperimentScriptStartTemperatureCommandValidator>() ?? throw new Exception($"Missing validator global::SollaRix.Server.Domain.Experiments.Contract.Validators.SetExperimentScriptStartTemperatureCommandValidator");
        return (await validator.ValidateAsync(command, context).ConfigureAwait(false));
    }
    /// <summary>
    /// Here, as for Pause, Start, Stop and Stop2, the command parameter uses the short type name,
    /// resolved through this namespace's visible types.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(ResumeExperimentCommand command, Commands.Validations.DynamicValidationContext? context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<ResumeExperimentCommandValidator>() ?? throw new Exception($"Missing validator global::SollaRix.Server.Domain.Experiments.Contract.Validators.ResumeExperimentCommandValidator");
        return (await validator.ValidateAsync(command, context).ConfigureAwait(false));
    }
    /// <summary>
    /// Validation of a start request goes through the same single lookup and await as every other
    /// command type. No command gets special handling in this class.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(StartExperimentCommand command, Commands.Validations.DynamicValidationContext? context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<StartExperimentCommandValidator>() ?? throw new Exception($"Missing validator global::SollaRix.Server.Domain.Experiments.Contract.Validators.StartExperimentCommandValidator");
        return (await validator.ValidateAsync(command, context).ConfigureAwait(false));
    }
    /// <summary>
    /// StopExperiment2Command has its own validator type, separate from StopExperimentCommand's,
    /// and the two overloads never call each other.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(StopExperiment2Command command, Commands.Validations.DynamicValidationContext? context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<StopExperiment2CommandValidator>() ?? throw new Exception($"Missing validator global::SollaRix.Server.Domain.Experiments.Contract.Validators.StopExperiment2CommandValidator");
        return (await validator.ValidateAsync(command, context).ConfigureAwait(false));
    }
    /// <summary>
    /// Last of the context-taking overloads. Every entity-list overload further down ends up in one
    /// of these.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(StopExperimentCommand command, Commands.Validations.DynamicValidationContext? context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<StopExperimentCommandValidator>() ?? throw new Exception($"Missing validator global::SollaRix.Server.Domain.Experiments.Contract.Validators.StopExperimentCommandValidator");
        return (await validator.ValidateAsync(command, context).ConfigureAwait(false));
    }


    /// <summary>
    /// Builds a new DynamicValidationContext holding only the given entities, then calls the
    /// context overload. Because the local is typed DynamicValidationContext, that call binds to
    /// the context overload instead of back to this method.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(ExecuteLuaDuringScriptExecutionCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new Commands.Validations.DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
    /// <summary>
    /// Passing a bare null as the second argument is ambiguous between the two overloads and does
    /// not compile. Cast it to DynamicValidationContext or IList&lt;object&gt; to pick one.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(PauseExperimentCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new Commands.Validations.DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
    /// <summary>
    /// Example: ValidateAsync(cmd, new List&lt;object&gt; { experiment }) creates a context whose
    /// Entities is that one-element list, then runs the AddBestEffortExperimentCellCommand overload
    /// above.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.AddBestEffortExperimentCellCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new Commands.Validations.DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
    /// <summary>
    /// Only Entities is set on the new context. Every other member keeps whatever
    /// DynamicValidationContext's parameterless constructor gives it.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.AddExperimentCellCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new Commands.Validations.DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
    /// <summary>
    /// The cancellation token is forwarded unchanged to the context overload.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.ChangeExperimentCellsCompositionCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new Commands.Validations.DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
    /// <summary>
    /// A new context is made per call, so two concurrent validations never share one through this
    /// path.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.CreateOrUpdateExperimentCellGroupCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new Commands.Validations.DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
    /// <summary>
    /// An empty list is wrapped just like a full one. Whether an empty entity list is acceptable is
    /// decided by the validator.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.CreateOrUpdateExperimentCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new Commands.Validations.DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
    /// <summary>
    /// A null entities argument is not checked here; it is assigned to Entities as is.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.DeleteExperimentCellGroupCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new Commands.Validations.DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
    /// <summary>
    /// The awaited result from the context overload is returned without inspection. This wrapper
    /// adds no rules of its own.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.DeleteExperimentCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new Commands.Validations.DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
    /// <summary>
    /// Convenience form for callers who have entities but no context object. The lookup and
    /// validation happen in the context overload.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.DeleteExperimentScriptCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new Commands.Validations.DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
    /// <summary>
    /// The forwarded call is awaited with ConfigureAwait(false), matching the context overload, so
    /// neither layer resumes on the caller's synchronization context.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.DuplicateExperimentCellGroupCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new Commands.Validations.DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
    /// <summary>
    /// The caller's list is placed in the context. Entities the caller adds to or removes from it
    /// before validation finishes are what the validator may see.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.DuplicateExperimentCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new Commands.Validations.DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
    /// <summary>
    /// Same wrapping as the other entity overloads. The command's compile-time type decides which
    /// context overload receives the new context.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.FreeExperimentCellEarlyCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new Commands.Validations.DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
    /// <summary>
    /// The caller owns the order of entities in the list; it is passed on unchanged, not sorted or
    /// filtered here.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.MoveExperimentScriptDownCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new Commands.Validations.DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
    /// <summary>
    /// Any lookup exception from the context overload surfaces here through the await unchanged.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.MoveExperimentScriptUpCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new Commands.Validations.DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
    /// <summary>
    /// Chosen when the second argument's static type is IList&lt;object&gt;. A context argument
    /// would select the other overload instead.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.RemoveExperimentCellCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new Commands.Validations.DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
    /// <summary>
    /// The context built here carries nothing about the command. The command travels to the
    /// validator separately as the first argument.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.SetExperimentScriptStartTemperatureCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new Commands.Validations.DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
    /// <summary>
    /// The short parameter type name here must match the one in the context overload above, or
    /// forwarding would pick no overload.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(ResumeExperimentCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new Commands.Validations.DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
    /// <summary>
    /// Wraps the entities and forwards; the start validator is resolved only in the context
    /// overload.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(StartExperimentCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new Commands.Validations.DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
    /// <summary>
    /// Forwards to the StopExperiment2Command context overload, never to the StopExperimentCommand
    /// one, because the command's type differs.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(StopExperiment2Command command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new Commands.Validations.DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
    /// <summary>
    /// Last of the entity-list forms. Adding a new command type needs both an overload of this
    /// shape and a context overload.
    /// </summary>
    public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(StopExperimentCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new Commands.Validations.DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
}
