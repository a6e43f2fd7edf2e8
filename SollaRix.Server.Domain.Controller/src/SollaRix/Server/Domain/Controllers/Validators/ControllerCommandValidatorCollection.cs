/*
 * Routes each controller command to its own validator class. There is one ValidateAsync overload
 * per command type, and each resolves the matching validator from the Autofac container at call
 * time, then awaits its check against a DynamicValidationContext. A second overload per command
 * wraps an entity list in a new DynamicValidationContext and forwards to the first, so both paths
 * end in the same resolve-and-validate step. The injected container is the only state.
 * GetRequiredValidatorTypes lists the fifteen validator classes that those overloads resolve.
 */
using Autofac;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Controller.Runtime.Validators;
using SollaRix.Server.Domain.Controllers.Contract.Commands;
using FluentValidation;
using FluentValidation.Results;

namespace SollaRix.Server.Domain.Controllers.Validators
{
    /// <summary>
    /// Overloads are picked at compile time from the static type of the command argument, so a
    /// command held only as object binds to none of these methods.
    /// </summary>
    public class ControllerCommandValidatorCollection
    {
        /// <summary>
        /// Autofac component context given at construction. Every overload resolves its validator
        /// from it on each call and caches nothing, so how long a validator instance lives depends
        /// on its container registration.
        /// </summary>
        private readonly IComponentContext _container;

        public ControllerCommandValidatorCollection(IComponentContext container)
        {
            _container = container;
        }

        /// <summary>
        /// Builds a new array on every call, so a caller can change the returned array without
        /// affecting later calls. It holds exactly the fifteen validator classes resolved by the
        /// context-taking overloads below, one per command type. A class from this list that is not
        /// registered in the container makes the matching overload fail at its Resolve call.
        /// </summary>
        public static Type[] GetRequiredValidatorTypes()
        {
            return new[]
            {
                typeof(AssignTemperatureControllerToChannelCommandValidator),
                typeof(AssignTestCellToChannelCommandValidator),
                typeof(CheckIsPasswordValidForUpdateOfControllerCommandValidator),
                typeof(ConfirmErrorsOnChannelsCommandValidator),
                typeof(ConnectTesterCommandValidator),
                typeof(DisconnectTesterCommandValidator),
                typeof(RenewPatTesterCertificateTrustCommandValidator),
                typeof(ResetChannelCommandValidator),
                typeof(SetBuildInChamberTemperatureCommandValidator),
                typeof(TryDecoupleTesterCommandValidator),
                typeof(UnassignDeletedTemperatureControllerFromChannelsCommandValidator),
                typeof(UnassignTemperatureControllerToChannelCommandValidator),
                typeof(UnassignTestCellFromChannelCommandValidator),
                typeof(UpdateControllerCommandValidator),
                typeof(UpdatePatTesterSettingsCommandValidator)
            };
        }

        /// <summary>
        /// Resolves the validator, then awaits its check of the command against the given context.
        /// The ValidationResult is returned exactly as the validator produced it, and exceptions
        /// thrown by the validator reach the caller unchanged.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(
            AssignTemperatureControllerToChannelCommand command,
            DynamicValidationContext context,
            CancellationToken cancellationToken = default)
        {
            // Resolved by its concrete class, not by an interface, so the container must offer
            // this exact type as a service.
            var validator = _container.Resolve<AssignTemperatureControllerToChannelCommandValidator>();
            // A null from the container becomes a general Exception whose message carries the
            // validator's fully qualified name. Without this check the failure would show up as a
            // null reference on the next call.
            if (validator == null)
            {
                throw new Exception(
                    "Missing validator global::SollaRix.Server.Domain.Controller.Runtime.Validators.AssignTemperatureControllerToChannelCommandValidator");
            }

            // ConfigureAwait(false) lets the continuation run without the caller's synchronization
            // context. Nothing runs after the await except returning the result.
            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Same resolve, null check and await as the overload above, applied to test cell
        /// assignment.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(
            AssignTestCellToChannelCommand command,
            DynamicValidationContext context,
            CancellationToken cancellationToken = default)
        {
            // This validator class is the second entry in GetRequiredValidatorTypes, so a
            // registration built from that list covers this call.
            var validator = _container.Resolve<AssignTestCellToChannelCommandValidator>();
            if (validator == null)
            {
                throw new Exception(
                    "Missing validator global::SollaRix.Server.Domain.Controller.Runtime.Validators.AssignTestCellToChannelCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Validates a password check command with the same resolve-and-await sequence. Any outcome
        /// of the check is carried only in the returned ValidationResult, which is passed through
        /// without inspection.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(
            CheckIsPasswordValidForUpdateOfControllerCommand command,
            DynamicValidationContext context,
            CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<CheckIsPasswordValidForUpdateOfControllerCommandValidator>();
            if (validator == null)
            {
                throw new Exception(
                    "Missing validator global::SollaRix.Server.Domain.Controller.Runtime.Validators.CheckIsPasswordValidForUpdateOfControllerCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Error confirmation commands follow the same path. The command and context reach the
        /// validator exactly as passed in.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(
            ConfirmErrorsOnChannelsCommand command,
            DynamicValidationContext context,
            CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<ConfirmErrorsOnChannelsCommandValidator>();
            if (validator == null)
            {
                throw new Exception(
                    "Missing validator global::SollaRix.Server.Domain.Controller.Runtime.Validators.ConfirmErrorsOnChannelsCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Channel reset commands follow the same path. Null checking applies only to the resolved
        /// validator, never to the command or context arguments.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(
            ResetChannelCommand command,
            DynamicValidationContext context,
            CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<ResetChannelCommandValidator>();
            if (validator == null)
            {
                throw new Exception(
                    "Missing validator global::SollaRix.Server.Domain.Controller.Runtime.Validators.ResetChannelCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Built-in chamber temperature commands follow the same path. Any range rules on the
        /// temperature value live in the resolved validator.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(
            SetBuildInChamberTemperatureCommand command,
            DynamicValidationContext context,
            CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<SetBuildInChamberTemperatureCommandValidator>();
            if (validator == null)
            {
                throw new Exception(
                    "Missing validator global::SollaRix.Server.Domain.Controller.Runtime.Validators.SetBuildInChamberTemperatureCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Validates the command that unassigns a deleted temperature controller from channels,
        /// using the same resolve-and-await steps.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(
            UnassignDeletedTemperatureControllerFromChannelsCommand command,
            DynamicValidationContext context,
            CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<UnassignDeletedTemperatureControllerFromChannelsCommandValidator>();
            if (validator == null)
            {
                throw new Exception(
                    "Missing validator global::SollaRix.Server.Domain.Controller.Runtime.Validators.UnassignDeletedTemperatureControllerFromChannelsCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Takes an UnassignTemperatureControllerFromChannelCommand but resolves the class named
        /// UnassignTemperatureControllerToChannelCommandValidator. GetRequiredValidatorTypes lists
        /// that same class, so both stay aligned.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(
            UnassignTemperatureControllerFromChannelCommand command,
            DynamicValidationContext context,
            CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<UnassignTemperatureControllerToChannelCommandValidator>();
            if (validator == null)
            {
                throw new Exception(
                    "Missing validator global::SollaRix.Server.Domain.Controller.Runtime.Validators.UnassignTemperatureControllerToChannelCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Test cell unassignment follows the same resolve-and-await steps. Its validator is listed
        /// in GetRequiredValidatorTypes.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(
            UnassignTestCellFromChannelCommand command,
            DynamicValidationContext context,
            CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<UnassignTestCellFromChannelCommandValidator>();
            if (validator == null)
            {
                throw new Exception(
                    "Missing validator global::SollaRix.Server.Domain.Controller.Runtime.Validators.UnassignTestCellFromChannelCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Controller update commands follow the same path. The ValidationResult goes back to the
        /// caller unchanged.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(
            UpdateControllerCommand command,
            DynamicValidationContext context,
            CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<UpdateControllerCommandValidator>();
            if (validator == null)
            {
                throw new Exception(
                    "Missing validator global::SollaRix.Server.Domain.Controller.Runtime.Validators.UpdateControllerCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// PAT tester settings updates follow the same path. The validator is resolved fresh on
        /// each call.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(
            UpdatePatTesterSettingsCommand command,
            DynamicValidationContext context,
            CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<UpdatePatTesterSettingsCommandValidator>();
            if (validator == null)
            {
                throw new Exception(
                    "Missing validator global::SollaRix.Server.Domain.Controller.Runtime.Validators.UpdatePatTesterSettingsCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// This overload and the three after it spell their command types with the full
        /// Contract.Connections.Commands namespace. Only Contract.Commands is imported by a using
        /// directive at the top of the file.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(
            SollaRix.Server.Domain.Controllers.Contract.Connections.Commands.ConnectTesterCommand command,
            DynamicValidationContext context,
            CancellationToken cancellationToken = default)
        {
            // Resolved per call, like the other command validators. This class is also listed in
            // GetRequiredValidatorTypes.
            var validator = _container.Resolve<ConnectTesterCommandValidator>();
            if (validator == null)
            {
                throw new Exception(
                    "Missing validator global::SollaRix.Server.Domain.Controller.Runtime.Validators.ConnectTesterCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Disconnect commands take the same path as connect commands. Only the resolved validator
        /// class differs.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(
            SollaRix.Server.Domain.Controllers.Contract.Connections.Commands.DisconnectTesterCommand command,
            DynamicValidationContext context,
            CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<DisconnectTesterCommandValidator>();
            if (validator == null)
            {
                throw new Exception(
                    "Missing validator global::SollaRix.Server.Domain.Controller.Runtime.Validators.DisconnectTesterCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Certificate trust renewal commands follow the same resolve-and-await steps.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(
            SollaRix.Server.Domain.Controllers.Contract.Connections.Commands.RenewPatTesterCertificateTrustCommand command,
            DynamicValidationContext context,
            CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<RenewPatTesterCertificateTrustCommandValidator>();
            if (validator == null)
            {
                throw new Exception(
                    "Missing validator global::SollaRix.Server.Domain.Controller.Runtime.Validators.RenewPatTesterCertificateTrustCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Decouple attempts on connected testers are checked here. This is a separate command type
        /// from the DecoupleTesterCommand in the discovery namespace.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(
            SollaRix.Server.Domain.Controllers.Contract.Connections.Commands.TryDecoupleTesterCommand command,
            DynamicValidationContext context,
            CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<TryDecoupleTesterCommandValidator>();
            if (validator == null)
            {
                throw new Exception(
                    "Missing validator global::SollaRix.Server.Domain.Controller.Runtime.Validators.TryDecoupleTesterCommandValidator");
            }

            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Overload for callers that have only the entities. It builds a fresh
        /// DynamicValidationContext with Entities set to the given list, leaves the context's other
        /// members at their defaults, and forwards to the context overload. The list is handed over
        /// as passed, with no null or empty check here.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(
            AssignTemperatureControllerToChannelCommand command,
            IList<object>                               entities,
            CancellationToken cancellationToken = default)
        {
            // A new context on each call, so separate validations never share one context object.
            var c = new DynamicValidationContext { Entities = entities };
            // Binds to the DynamicValidationContext overload because c has that static type, and
            // forwards the cancellation token.
            return await ValidateAsync(command,
                                       c,
                                       cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Wraps the entities for a test cell assignment and forwards, the same way as the overload
        /// above.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(
            AssignTestCellToChannelCommand command,
            IList<object>                               entities,
            CancellationToken cancellationToken = default)
        {
            var c = new DynamicValidationContext { Entities = entities };
            return await ValidateAsync(command,
                                       c,
                                       cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Wraps the entities in a new context for the password check and forwards.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(
            CheckIsPasswordValidForUpdateOfControllerCommand command,
            IList<object>                                    entities,
            CancellationToken cancellationToken = default)
        {
            var c = new DynamicValidationContext { Entities = entities };
            return await ValidateAsync(command,
                                       c,
                                       cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Entity-list form for error confirmation. It forwards through a newly built context.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(
            ConfirmErrorsOnChannelsCommand command,
            IList<object>                               entities,
            CancellationToken cancellationToken = default)
        {
            var c = new DynamicValidationContext { Entities = entities };
            return await ValidateAsync(command,
                                       c,
                                       cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Entity-list form for channel reset. An empty list is forwarded like any other.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(
            ResetChannelCommand command,
            IList<object>                               entities,
            CancellationToken cancellationToken = default)
        {
            var c = new DynamicValidationContext { Entities = entities };
            return await ValidateAsync(command,
                                       c,
                                       cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Entity-list form for the chamber temperature command.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(
            SetBuildInChamberTemperatureCommand command,
            IList<object>                               entities,
            CancellationToken cancellationToken = default)
        {
            var c = new DynamicValidationContext { Entities = entities };
            return await ValidateAsync(command,
                                       c,
                                       cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Entity-list form for unassigning a deleted temperature controller.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(
            UnassignDeletedTemperatureControllerFromChannelsCommand command,
            IList<object>                                    entities,
            CancellationToken cancellationToken = default)
        {
            var c = new DynamicValidationContext { Entities = entities };
            return await ValidateAsync(command,
                                       c,
                                       cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Entity-list form for the FromChannel unassign command. It ends up at the ToChannel-named
        /// validator resolved above.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(
            UnassignTemperatureControllerFromChannelCommand command,
            IList<object>                                    entities,
            CancellationToken cancellationToken = default)
        {
            var c = new DynamicValidationContext { Entities = entities };
            return await ValidateAsync(command,
                                       c,
                                       cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Entity-list form for test cell unassignment.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(
            UnassignTestCellFromChannelCommand command,
            IList<object>                              entities,
            CancellationToken cancellationToken = default)
        {
            var c = new DynamicValidationContext { Entities = entities };
            return await ValidateAsync(command,
                                       c,
                                       cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Entity-list form for controller updates.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(
            UpdateControllerCommand command,
            IList<object>                                    entities,
            CancellationToken cancellationToken = default)
        {
            var c = new DynamicValidationContext { Entities = entities };
            return await ValidateAsync(command,
                                       c,
                                       cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Entity-list form for PAT tester settings updates.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(
            UpdatePatTesterSettingsCommand command,
            IList<object>                                    entities,
            CancellationToken cancellationToken = default)
        {
            var c = new DynamicValidationContext { Entities = entities };
            return await ValidateAsync(command,
                                       c,
                                       cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// The entity-list forms for the four connection commands repeat the same wrap-and-forward
        /// step, using the fully qualified command types.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(
            SollaRix.Server.Domain.Controllers.Contract.Connections.Commands.ConnectTesterCommand command,
            IList<object>                                                          entities,
            CancellationToken cancellationToken = default)
        {
            var c = new DynamicValidationContext { Entities = entities };
            return await ValidateAsync(command,
                                       c,
                                       cancellationToken).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Entity-list form for disconnect commands. The cancellation token is forwarded like the
        /// others.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(SollaRix.Server.Domain.Controllers.Contract.Connections.Commands.DisconnectTesterCommand command,
                                                          IList<object>                                                          entities,
                                                          CancellationToken                                                      cancellationToken = default)
        {
            var c = new DynamicValidationContext { Entities = entities };
            return await ValidateAsync(command,
                                       c,
                                       cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Entity-list form for certificate trust renewal.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(
            SollaRix.Server.Domain.Controllers.Contract.Connections.Commands.RenewPatTesterCertificateTrustCommand command,
            IList<object>                                                                    entities,
            CancellationToken cancellationToken = default)
        {
            var c = new DynamicValidationContext { Entities = entities };
            return await ValidateAsync(command,
                                       c,
                                       cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Entity-list form for decouple attempts, the last of the fifteen wrap-and-forward
        /// overloads.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(
            SollaRix.Server.Domain.Controllers.Contract.Connections.Commands.TryDecoupleTesterCommand command,
            IList<object>                                                          entities,
            CancellationToken cancellationToken = default)
        {
            var c = new DynamicValidationContext { Entities = entities };
            return await ValidateAsync(command,
                                       c,
                                       cancellationToken).ConfigureAwait(false);
        }
    }
}
