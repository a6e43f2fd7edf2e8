/*
 * Routes validation of experiment definition and execution commands to dedicated validators
 * resolved from an Autofac component context. Each command type has a typed ValidateAsync overload
 * that resolves its validator from the container, throws when the resolved instance is null, and
 * awaits the validator with the command and a validation context. A second set of overloads builds
 * that context, usually from an entity list and for create-or-update from a transaction, a
 * repository and a cross-domain service, and then forwards to the first set.
 * GetRequiredValidatorTypes returns the same twenty validator types that the typed overloads
 * resolve. The only state is the container reference given at construction.
 */
using Autofac;

namespace SollaRix.Server.Domain.Experiments.Validators
{
    /// <summary>
    /// Holds nothing but the container, so calls share no data with each other; each call resolves
    /// its validator again from the container.
    /// </summary>
    public class ExperimentCommandValidatorCollection
    {
        /// <summary>
        /// Container every typed overload resolves its validator from; whether a resolved validator
        /// is a fresh or shared instance depends on how it was registered there, not on this class.
        /// </summary>
        private readonly Autofac.IComponentContext _container;

        /// <summary>
        /// The container is stored as given, with no null check, so a null container only fails
        /// once a ValidateAsync overload calls Resolve on it.
        /// </summary>
        public ExperimentCommandValidatorCollection(Autofac.IComponentContext container)
        {
            _container = container;
        }

        /// <summary>
        /// Static, so it can be called before any instance or container exists. Lists exactly the
        /// twenty validator types the typed overloads resolve, one per command type; when a command
        /// overload is added, its validator type belongs here too or the two sets drift apart.
        /// </summary>
        public static System.Type[] GetRequiredValidatorTypes()
        {
            // A new array is built on every call, so a caller that changes the returned array does
            // not affect later callers. Definition validators come first, then execution-control
            // ones, each group alphabetical; nothing in this class depends on that order.
            return new System.Type[] {
            typeof(global::SollaRix.Server.Domain.Experiments.Definition.Validators.AddExperimentCellCommandValidator),
            typeof(global::SollaRix.Server.Domain.Experiments.Definition.Validators.ChangeExperimentCellsCommandValidator),
            typeof(global::SollaRix.Server.Domain.Experiments.Definition.Validators.CreateOrUpdateExperimentCellGroupCommandValidator),
            typeof(global::SollaRix.Server.Domain.Experiments.Definition.Validators.CreateOrUpdateExperimentCommandValidator),
            typeof(global::SollaRix.Server.Domain.Experiments.Definition.Validators.DeleteExperimentCellGroupCommandValidator),
            typeof(global::SollaRix.Server.Domain.Experiments.Definition.Validators.DeleteExperimentCommandValidator),
            typeof(global::SollaRix.Server.Domain.Experiments.Definition.Validators.DeleteExperimentScriptCommandValidator),
            typeof(global::SollaRix.Server.Domain.Experiments.Definition.Validators.DuplicateExperimentCellGroupCommandValidator),
            typeof(global::SollaRix.Server.Domain.Experiments.Definition.Validators.DuplicateExperimentCommandValidator),
            typeof(global::SollaRix.Server.Domain.Experiments.Definition.Validators.FreeExperimentCellEarlyCommandValidator),
            typeof(global::SollaRix.Server.Domain.Experiments.Definition.Validators.MoveExperimentScriptDownCommandValidator),
            typeof(global::SollaRix.Server.Domain.Experiments.Definition.Validators.MoveExperimentScriptUpCommandValidator),
            typeof(global::SollaRix.Server.Domain.Experiments.Definition.Validators.RemoveExperimentCellCommandValidator),
            typeof(global::SollaRix.Server.Domain.Experiments.Definition.Validators.SetExperimentScriptStartTemperatureCommandValidator),
            typeof(global::SollaRix.Server.Domain.Experiments.Execution.ExecutionControl.ExecuteLuaOnScriptCommandValidator),
            typeof(global::SollaRix.Server.Domain.Experiments.Execution.ExecutionControl.PauseExperimentCommandValidator),
            typeof(global::SollaRix.Server.Domain.Experiments.Execution.ExecutionControl.ResumeExperimentCommandValidator),
            typeof(global::SollaRix.Server.Domain.Experiments.Execution.ExecutionControl.StartExperimentCommandValidator),
            typeof(global::SollaRix.Server.Domain.Experiments.Execution.ExecutionControl.StopExperimentCommand2Validator),
            typeof(global::SollaRix.Server.Domain.Experiments.Execution.ExecutionControl.StopExperimentCommandValidator),
            };
        }

        /// <summary>
        /// Lua-during-execution command. Command and validator names differ
        /// (ExecuteLuaDuringScriptExecutionCommand vs ExecuteLuaOnScriptCommandValidator), so this
        /// pairing exists only through the type argument to Resolve below.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.ExecuteLuaDuringScriptExecutionCommand command, global::SollaRix.Server.Commands.Validations.DynamicValidationContext context, System.Threading.CancellationToken cancellationToken = default)
        {
            // Resolve is generic over the concrete validator class, so the container must expose
            // the validator under that class as a service, not only under an interface it
            // implements.
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Execution.ExecutionControl.ExecuteLuaOnScriptCommandValidator>();
            // A null result is turned into an exception naming the full validator type, so the
            // failure shows at this call rather than as a null reference inside the await.
            if (validator == null)
            {
                // A plain System.Exception is thrown, so callers that want to catch this case
                // cannot select it by a more specific exception type.
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Execution.ExecutionControl.ExecuteLuaOnScriptCommandValidator");
            }

            // Hands the command and context to the validator's two-argument ValidateAsync and
            // returns its ValidationResult unchanged; ConfigureAwait(false) lets the continuation
            // run without the captured synchronization context.
            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Pause command, checked by the execution-control PauseExperimentCommandValidator with the
        /// same resolve, null check and await steps as the Lua overload.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.PauseExperimentCommand command, global::SollaRix.Server.Commands.Validations.DynamicValidationContext context, System.Threading.CancellationToken cancellationToken = default)
        {
            // Each overload names its validator type explicitly; there is no lookup by convention,
            // so a renamed validator must be renamed here as well.
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Execution.ExecutionControl.PauseExperimentCommandValidator>();
            if (validator == null)
            {
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Execution.ExecutionControl.PauseExperimentCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Cell addition command from the Requests namespace, checked by the definition-side
        /// validator; the failures reported depend entirely on that validator's rules.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.AddExperimentCellCommand command, global::SollaRix.Server.Commands.Validations.DynamicValidationContext context, System.Threading.CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Definition.Validators.AddExperimentCellCommandValidator>();
            if (validator == null)
            {
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Definition.Validators.AddExperimentCellCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// The composition-change command pairs with ChangeExperimentCellsCommandValidator; the
        /// validator's name drops "Composition", so searching by the command name alone will not
        /// find it.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.ChangeExperimentCellsCompositionCommand command, global::SollaRix.Server.Commands.Validations.DynamicValidationContext context, System.Threading.CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Definition.Validators.ChangeExperimentCellsCommandValidator>();
            if (validator == null)
            {
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Definition.Validators.ChangeExperimentCellsCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Cell group create-or-update; unlike the experiment-level create-or-update below, it
        /// still takes the ordinary DynamicValidationContext.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.CreateOrUpdateExperimentCellGroupCommand command, global::SollaRix.Server.Commands.Validations.DynamicValidationContext context, System.Threading.CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Definition.Validators.CreateOrUpdateExperimentCellGroupCommandValidator>();
            if (validator == null)
            {
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Definition.Validators.CreateOrUpdateExperimentCellGroupCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// The only typed overload whose context is not DynamicValidationContext: it takes the
        /// validator's nested CreateOrUpdateExperimentCommandValidationContext. Callers holding the
        /// transaction and services rather than a ready context use the overload further down that
        /// builds one.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.CreateOrUpdateExperimentCommand command, global::SollaRix.Server.Domain.Experiments.Definition.Validators.CreateOrUpdateExperimentCommandValidator.CreateOrUpdateExperimentCommandValidationContext context, System.Threading.CancellationToken cancellationToken = default)
        {
            // The validator resolved here is expected to read the transaction, repository and
            // script-execution service from the nested context rather than from an entity list.
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Definition.Validators.CreateOrUpdateExperimentCommandValidator>();
            if (validator == null)
            {
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Definition.Validators.CreateOrUpdateExperimentCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Cell group deletion, checked by its own definition-side validator.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.DeleteExperimentCellGroupCommand command, global::SollaRix.Server.Commands.Validations.DynamicValidationContext context, System.Threading.CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Definition.Validators.DeleteExperimentCellGroupCommandValidator>();
            if (validator == null)
            {
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Definition.Validators.DeleteExperimentCellGroupCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Experiment deletion; separate from cell group and script deletion, each of which
        /// resolves a different validator.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.DeleteExperimentCommand command, global::SollaRix.Server.Commands.Validations.DynamicValidationContext context, System.Threading.CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Definition.Validators.DeleteExperimentCommandValidator>();
            if (validator == null)
            {
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Definition.Validators.DeleteExperimentCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Script deletion within an experiment definition, checked by
        /// DeleteExperimentScriptCommandValidator.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.DeleteExperimentScriptCommand command, global::SollaRix.Server.Commands.Validations.DynamicValidationContext context, System.Threading.CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Definition.Validators.DeleteExperimentScriptCommandValidator>();
            if (validator == null)
            {
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Definition.Validators.DeleteExperimentScriptCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Cell group duplication, distinct from whole-experiment duplication in the next overload.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.DuplicateExperimentCellGroupCommand command, global::SollaRix.Server.Commands.Validations.DynamicValidationContext context, System.Threading.CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Definition.Validators.DuplicateExperimentCellGroupCommandValidator>();
            if (validator == null)
            {
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Definition.Validators.DuplicateExperimentCellGroupCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Whole-experiment duplication, checked by DuplicateExperimentCommandValidator.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.DuplicateExperimentCommand command, global::SollaRix.Server.Commands.Validations.DynamicValidationContext context, System.Threading.CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Definition.Validators.DuplicateExperimentCommandValidator>();
            if (validator == null)
            {
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Definition.Validators.DuplicateExperimentCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Early release of an experiment cell, checked on the definition side even though it
        /// concerns a cell in use.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.FreeExperimentCellEarlyCommand command, global::SollaRix.Server.Commands.Validations.DynamicValidationContext context, System.Threading.CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Definition.Validators.FreeExperimentCellEarlyCommandValidator>();
            if (validator == null)
            {
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Definition.Validators.FreeExperimentCellEarlyCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Moving a script down; up and down moves have separate commands and separate validators,
        /// so a rule added to one is not applied to the other.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.MoveExperimentScriptDownCommand command, global::SollaRix.Server.Commands.Validations.DynamicValidationContext context, System.Threading.CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Definition.Validators.MoveExperimentScriptDownCommandValidator>();
            if (validator == null)
            {
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Definition.Validators.MoveExperimentScriptDownCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Moving a script up, the counterpart of the previous overload with its own validator.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.MoveExperimentScriptUpCommand command, global::SollaRix.Server.Commands.Validations.DynamicValidationContext context, System.Threading.CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Definition.Validators.MoveExperimentScriptUpCommandValidator>();
            if (validator == null)
            {
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Definition.Validators.MoveExperimentScriptUpCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Cell removal, paired with RemoveExperimentCellCommandValidator.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.RemoveExperimentCellCommand command, global::SollaRix.Server.Commands.Validations.DynamicValidationContext context, System.Threading.CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Definition.Validators.RemoveExperimentCellCommandValidator>();
            if (validator == null)
            {
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Definition.Validators.RemoveExperimentCellCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Setting a script's start temperature; any range checks on the value live in the resolved
        /// validator, not here.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.SetExperimentScriptStartTemperatureCommand command, global::SollaRix.Server.Commands.Validations.DynamicValidationContext context, System.Threading.CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Definition.Validators.SetExperimentScriptStartTemperatureCommandValidator>();
            if (validator == null)
            {
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Definition.Validators.SetExperimentScriptStartTemperatureCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Resume command, the execution-control counterpart of pause.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.ResumeExperimentCommand command, global::SollaRix.Server.Commands.Validations.DynamicValidationContext context, System.Threading.CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Execution.ExecutionControl.ResumeExperimentCommandValidator>();
            if (validator == null)
            {
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Execution.ExecutionControl.ResumeExperimentCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Start command, checked by StartExperimentCommandValidator.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.StartExperimentCommand command, global::SollaRix.Server.Commands.Validations.DynamicValidationContext context, System.Threading.CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Execution.ExecutionControl.StartExperimentCommandValidator>();
            if (validator == null)
            {
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Execution.ExecutionControl.StartExperimentCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// StopExperiment2Command pairs with StopExperimentCommand2Validator; the digit sits in
        /// different places in the two names, so they do not line up by text.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.StopExperiment2Command command, global::SollaRix.Server.Commands.Validations.DynamicValidationContext context, System.Threading.CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Execution.ExecutionControl.StopExperimentCommand2Validator>();
            if (validator == null)
            {
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Execution.ExecutionControl.StopExperimentCommand2Validator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Plain stop command. Overloads are chosen at compile time from the argument's static
        /// type, so a StopExperiment2Command always lands on the previous overload, never this one.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.StopExperimentCommand command, global::SollaRix.Server.Commands.Validations.DynamicValidationContext context, System.Threading.CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Execution.ExecutionControl.StopExperimentCommandValidator>();
            if (validator == null)
            {
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Execution.ExecutionControl.StopExperimentCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Convenience overload for callers holding only an entity list: it wraps the list in a new
        /// DynamicValidationContext and forwards to the typed overload for the same command.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.ExecuteLuaDuringScriptExecutionCommand command, System.Collections.Generic.IList<object> entities, System.Threading.CancellationToken cancellationToken = default)
        {
            // A new context is made per call, so contexts are never shared between calls; the list
            // reference is stored as given, null included, and is not copied.
            var context = new global::SollaRix.Server.Commands.Validations.DynamicValidationContext()
            {
                Entities = entities
            };

            // The context's static type is DynamicValidationContext, so this call binds to the
            // resolving overload rather than back to this one; the cancellation token is passed
            // along to it.
            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Pause command from an entity list; same wrapping and forwarding as the Lua overload
        /// above.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.PauseExperimentCommand command, System.Collections.Generic.IList<object> entities, System.Threading.CancellationToken cancellationToken = default)
        {
            var context = new global::SollaRix.Server.Commands.Validations.DynamicValidationContext()
            {
                Entities = entities
            };

            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Cell addition from an entity list, forwarding to the overload that resolves
        /// AddExperimentCellCommandValidator.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.AddExperimentCellCommand command, System.Collections.Generic.IList<object> entities, System.Threading.CancellationToken cancellationToken = default)
        {
            var context = new global::SollaRix.Server.Commands.Validations.DynamicValidationContext()
            {
                Entities = entities
            };

            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Composition change from an entity list; forwards to the overload that resolves
        /// ChangeExperimentCellsCommandValidator.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.ChangeExperimentCellsCompositionCommand command, System.Collections.Generic.IList<object> entities, System.Threading.CancellationToken cancellationToken = default)
        {
            var context = new global::SollaRix.Server.Commands.Validations.DynamicValidationContext()
            {
                Entities = entities
            };

            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Cell group create-or-update from an entity list; this one still uses
        /// DynamicValidationContext, unlike the experiment-level create-or-update that follows.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.CreateOrUpdateExperimentCellGroupCommand command, System.Collections.Generic.IList<object> entities, System.Threading.CancellationToken cancellationToken = default)
        {
            var context = new global::SollaRix.Server.Commands.Validations.DynamicValidationContext()
            {
                Entities = entities
            };

            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// The one builder overload that takes no entity list: it packs a shared transaction, an
        /// experiment repository and a script-execution cross-domain service into the nested
        /// validation context.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.CreateOrUpdateExperimentCommand command, global::SollaRix.Server.Utils.Server.Database.SharedTransaction transaction, global::SollaRix.Server.Domain.Experiments.Definition.IExperimentRepository experimentRepository, global::SollaRix.Server.Domain.Experiments.Execution.ExecutionControl.IExperimentScriptExecutionCrossDomainService experimentScriptExecutionService, System.Threading.CancellationToken cancellationToken = default)
        {
            // All three values are copied into the context as given, without null checks; how a
            // null transaction or service is treated is left to the validator.
            var context = new global::SollaRix.Server.Domain.Experiments.Definition.Validators.CreateOrUpdateExperimentCommandValidator.CreateOrUpdateExperimentCommandValidationContext()
            {
                Transaction = transaction,
                ExperimentRepository = experimentRepository,
                ExperimentScriptExecutionService = experimentScriptExecutionService
            };

            // Because the context has the nested create-or-update type, this call binds to the
            // overload taking that type, not to any DynamicValidationContext overload.
            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Cell group deletion from an entity list.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.DeleteExperimentCellGroupCommand command, System.Collections.Generic.IList<object> entities, System.Threading.CancellationToken cancellationToken = default)
        {
            var context = new global::SollaRix.Server.Commands.Validations.DynamicValidationContext()
            {
                Entities = entities
            };

            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Experiment deletion from an entity list.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.DeleteExperimentCommand command, System.Collections.Generic.IList<object> entities, System.Threading.CancellationToken cancellationToken = default)
        {
            var context = new global::SollaRix.Server.Commands.Validations.DynamicValidationContext()
            {
                Entities = entities
            };

            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Script deletion from an entity list.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.DeleteExperimentScriptCommand command, System.Collections.Generic.IList<object> entities, System.Threading.CancellationToken cancellationToken = default)
        {
            var context = new global::SollaRix.Server.Commands.Validations.DynamicValidationContext()
            {
                Entities = entities
            };

            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Cell group duplication from an entity list.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.DuplicateExperimentCellGroupCommand command, System.Collections.Generic.IList<object> entities, System.Threading.CancellationToken cancellationToken = default)
        {
            var context = new global::SollaRix.Server.Commands.Validations.DynamicValidationContext()
            {
                Entities = entities
            };

            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Experiment duplication from an entity list.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.DuplicateExperimentCommand command, System.Collections.Generic.IList<object> entities, System.Threading.CancellationToken cancellationToken = default)
        {
            var context = new global::SollaRix.Server.Commands.Validations.DynamicValidationContext()
            {
                Entities = entities
            };

            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Early cell release from an entity list.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.FreeExperimentCellEarlyCommand command, System.Collections.Generic.IList<object> entities, System.Threading.CancellationToken cancellationToken = default)
        {
            var context = new global::SollaRix.Server.Commands.Validations.DynamicValidationContext()
            {
                Entities = entities
            };

            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Script move down from an entity list.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.MoveExperimentScriptDownCommand command, System.Collections.Generic.IList<object> entities, System.Threading.CancellationToken cancellationToken = default)
        {
            var context = new global::SollaRix.Server.Commands.Validations.DynamicValidationContext()
            {
                Entities = entities
            };

            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Script move up from an entity list.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.MoveExperimentScriptUpCommand command, System.Collections.Generic.IList<object> entities, System.Threading.CancellationToken cancellationToken = default)
        {
            var context = new global::SollaRix.Server.Commands.Validations.DynamicValidationContext()
            {
                Entities = entities
            };

            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Cell removal from an entity list.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.RemoveExperimentCellCommand command, System.Collections.Generic.IList<object> entities, System.Threading.CancellationToken cancellationToken = default)
        {
            var context = new global::SollaRix.Server.Commands.Validations.DynamicValidationContext()
            {
                Entities = entities
            };

            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Script start temperature from an entity list.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.Requests.SetExperimentScriptStartTemperatureCommand command, System.Collections.Generic.IList<object> entities, System.Threading.CancellationToken cancellationToken = default)
        {
            var context = new global::SollaRix.Server.Commands.Validations.DynamicValidationContext()
            {
                Entities = entities
            };

            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Resume from an entity list, forwarding to the overload that resolves
        /// ResumeExperimentCommandValidator.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.ResumeExperimentCommand command, System.Collections.Generic.IList<object> entities, System.Threading.CancellationToken cancellationToken = default)
        {
            var context = new global::SollaRix.Server.Commands.Validations.DynamicValidationContext()
            {
                Entities = entities
            };

            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Start from an entity list, forwarding to the overload that resolves
        /// StartExperimentCommandValidator.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.StartExperimentCommand command, System.Collections.Generic.IList<object> entities, System.Threading.CancellationToken cancellationToken = default)
        {
            var context = new global::SollaRix.Server.Commands.Validations.DynamicValidationContext()
            {
                Entities = entities
            };

            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// StopExperiment2Command from an entity list; the static command type picks the overload
        /// that resolves StopExperimentCommand2Validator.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.StopExperiment2Command command, System.Collections.Generic.IList<object> entities, System.Threading.CancellationToken cancellationToken = default)
        {
            var context = new global::SollaRix.Server.Commands.Validations.DynamicValidationContext()
            {
                Entities = entities
            };

            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Plain stop from an entity list, the last builder overload; like the others it adds
        /// nothing to the context besides the given entities.
        /// </summary>
        public async System.Threading.Tasks.Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.Experiments.Contract.StopExperimentCommand command, System.Collections.Generic.IList<object> entities, System.Threading.CancellationToken cancellationToken = default)
        {
            var context = new global::SollaRix.Server.Commands.Validations.DynamicValidationContext()
            {
                Entities = entities
            };

            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }
    }
}
