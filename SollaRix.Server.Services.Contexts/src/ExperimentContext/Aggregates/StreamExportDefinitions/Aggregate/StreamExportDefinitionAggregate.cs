/*
 * Event-sourced aggregate for one stream export definition. Each command goes to a Process
 * overload, which checks the snapshot flags and then either records validation failures or appends
 * an event. Hydrate overloads turn events back into those same flags. A new instance is built in
 * one of two ways: from a CreateStreamExportDefinition command, which is validated and emits
 * StreamExportDefinitionCreated, or from an event history passed to HydrateWith. Both public
 * constructors chain to the private one, so the snapshot exists and all handlers are registered
 * before either path runs. Deletion, activation and deactivation all depend on the IsDeleted,
 * TemplateAvailable and AutoExportMeasurementsActivated flags.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate
{
    public class StreamExportDefinitionAggregate : AggregateBase
    {
        /// <summary>
        /// The only state the command checks read; it is created in the private constructor and can
        /// be replaced through the Snapshot setter.
        /// </summary>
        private        StreamExportDefinitionSnapshot _snapshot;

        /// <summary>
        /// Shared setup for both public constructors. It registers one Process overload for each
        /// command except creation, and one Hydrate overload for each event that changes a snapshot
        /// flag. StreamExportDefinitionCreated and StreamExportDefinitionRenamed get no hydrator,
        /// because the snapshot has no field for a name.
        /// </summary>
        private StreamExportDefinitionAggregate(ILogger logger)
            : base(logger)
        {
            // Created before any registration, so the snapshot already exists when a handler first
            // runs.
            _snapshot = CreateSnapshot<StreamExportDefinitionSnapshot>();

            RegisterProcessor<DeleteStreamExportDefinition>(Process);

            RegisterProcessor<RenameStreamExportDefinition>(Process);

            RegisterProcessor<ChangeExportDestinationTemplate>(Process);

            RegisterProcessor<ActivateAutoExportStream>(Process);
            RegisterProcessor<DeactivateAutoExportStream>(Process);

            RegisterHydrator<StreamExportDefinitionDeleted>(Hydrate);

            RegisterHydrator<AutoExportStreamActivated>(Hydrate);
            RegisterHydrator<AutoExportStreamDeactivated>(Hydrate);

            RegisterHydrator<ExportDestinationTemplateChanged>(Hydrate);
        }

        /// <summary>
        /// Creation path: the command's validations run first, and while IsValid is false no
        /// creation event is added.
        /// </summary>
        public StreamExportDefinitionAggregate(CreateStreamExportDefinition command, ILogger logger)
            : this(logger)
        {
            AddCommandValidations(command);

            if (!IsValid)
                return;

            var @event      = ToEvent<StreamExportDefinitionCreated>(command);

            // ExportName is set on the event explicitly from the command.
            @event.ExportName = command.ExportName;

            AddEvent(@event);
        }

        /// <summary>
        /// Rebuild path: by the time HydrateWith receives the stored events, the chained private
        /// constructor has already registered the hydrators that set the snapshot flags.
        /// </summary>
        public StreamExportDefinitionAggregate(IEnumerable<IAggregateEvent> events, ILogger logger)
            : this(logger)
        {
            HydrateWith(events);
        }

        /// <summary>
        /// Exposes the typed snapshot through the base ISnapshot contract. The setter casts, so
        /// assigning any other ISnapshot implementation throws InvalidCastException, while null
        /// passes the cast.
        /// </summary>
        public override Contract.Infrastructure.Commands.ISnapshot Snapshot {
            get
            {
                return _snapshot;
            }
            protected set
            {
                _snapshot = (StreamExportDefinitionSnapshot)value;
            }
        }

        /// <summary>
        /// A second delete is rejected with Export-3 once IsDeleted is set. Otherwise the method
        /// emits StreamExportDefinitionDeleted, and the hydrator for that event is what sets
        /// IsDeleted.
        /// </summary>
        private void Process(DeleteStreamExportDefinition command)
        {
            if (_snapshot.IsDeleted)
                AddValidationFailure(
                    new ValidationFailure(
                        propertyName: nameof(_snapshot.IsDeleted),
                        errorMessage: "ExportAlreadyDeleted")
                    {
                        ErrorCode = "Export-3",
                        Severity = FluentValidation.Severity.Error
                    });

            if (!IsValid)
                return;

            var @event = ToEvent<StreamExportDefinitionDeleted>(command);

            AddEvent(@event);
        }

        /// <summary>
        /// Emits StreamExportDefinitionRenamed with the new name without reading any snapshot flag.
        /// </summary>
        private void Process(RenameStreamExportDefinition command)
        {
            var @event = ToEvent<StreamExportDefinitionRenamed>(command);

            @event.ExportName = command.ExportName;

            AddEvent(@event);
        }

        /// <summary>
        /// The Uri(string) constructor throws for null or for a string that is not an absolute URI,
        /// so a bad template surfaces here as an exception rather than as a validation failure.
        /// </summary>
        private void Process(ChangeExportDestinationTemplate command)
        {
            var @event = ToEvent<ExportDestinationTemplateChanged>(command);

            @event.DestinationTemplate = new Uri(command.DestinationTemplate);

            // A missing serialisation becomes the enum's zero value, because the event property is
            // not nullable.
            @event.ExportSerialisation = command.ExportSerialisation.GetValueOrDefault();

            AddEvent(@event);
        }

        /// <summary>
        /// Activation needs a destination template and must not already be active. Both checks run
        /// before the single IsValid guard, so both failures can be recorded together. Example:
        /// with only a creation event, TemplateAvailable is false, so Export-6 is recorded and no
        /// event is added. After ExportDestinationTemplateChanged, the first activation succeeds
        /// and a second one gets Export-4.
        /// </summary>
        private void Process(ActivateAutoExportStream command)
        {
            CheckDestinationTemplateAvailable();

            if (_snapshot.AutoExportMeasurementsActivated)
                AddValidationFailure(
                    new ValidationFailure(
                        propertyName: nameof(_snapshot.AutoExportMeasurementsActivated),
                        errorMessage: "AutoExportMeasurementsAlreadyActivated")
                    {
                        ErrorCode = "Export-4",
                        Severity = FluentValidation.Severity.Error
                    });

            if (!IsValid)
                return;

            AddEvent(ToEvent<AutoExportStreamActivated>(command));
        }

        /// <summary>
        /// Mirrors activation: it needs a template (Export-6) and auto-export that is currently
        /// active (Export-5). The Export-5 failure is filed under the literal property name
        /// AutoExportMeasurementsDeactivated, not under a snapshot member.
        /// </summary>
        private void Process(DeactivateAutoExportStream command)
        {
            CheckDestinationTemplateAvailable();

            if (!_snapshot.AutoExportMeasurementsActivated)
                AddValidationFailure(
                    new ValidationFailure(
                        propertyName: "AutoExportMeasurementsDeactivated",
                        errorMessage: "AutoExportMeasurementsAlreadyDeactivated")
                    {
                        ErrorCode = "Export-5",
                        Severity = FluentValidation.Severity.Error
                    });

            if (!IsValid)
                return;

            AddEvent(ToEvent<AutoExportStreamDeactivated>(command));
        }

        /// <summary>
        /// No event sets IsDeleted back to false, so deletion cannot be undone through these
        /// hydrators.
        /// </summary>
        private void Hydrate(StreamExportDefinitionDeleted @event)
        {
            _snapshot.IsDeleted = true;
        }

        private void Hydrate(AutoExportStreamActivated @event)
        {
            _snapshot.AutoExportMeasurementsActivated = true;
        }

        /// <summary>
        /// Activation and deactivation flip the same flag, so the last of these two events to be
        /// hydrated decides the state.
        /// </summary>
        private void Hydrate(AutoExportStreamDeactivated @event)
        {
            _snapshot.AutoExportMeasurementsActivated = false;
        }

        /// <summary>
        /// Only records that a template exists; the Uri and serialisation the event carries are not
        /// kept in the snapshot.
        /// </summary>
        private void Hydrate(ExportDestinationTemplateChanged @event)
        {
            _snapshot.TemplateAvailable = true;
        }

        /// <summary>
        /// Shared precondition for activation and deactivation. It adds Export-6 under the
        /// AutoExportMeasurementsActivated property name but does not stop the caller, which still
        /// runs its own check.
        /// </summary>
        private void CheckDestinationTemplateAvailable()
        {
            if (!_snapshot.TemplateAvailable)
                AddValidationFailure(
                    new ValidationFailure(propertyName: nameof(_snapshot.AutoExportMeasurementsActivated), errorMessage: "No Destination Template")
                    {
                        ErrorCode = "Export-6",
                        Severity = FluentValidation.Severity.Error
                    });
        }
    }
}
