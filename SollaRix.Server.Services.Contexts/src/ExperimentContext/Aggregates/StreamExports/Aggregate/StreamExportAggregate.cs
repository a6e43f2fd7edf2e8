/*
 * Runs the lifecycle of one stream export as an event-sourced aggregate. Commands go to Process
 * handlers, which decide which events to add. Events go to Hydrate handlers, which set flags on
 * the shared StreamExportSnapshot, and those flags are the only state the handlers read. The
 * creating constructor turns a CreateStreamExport command into a log or measurement creation
 * event, resolves the destination URI from the command's template, and can add a start request
 * straight after it. The other constructor rebuilds the snapshot from stored events. When the
 * target state is already reached or out of reach, a handler adds no event and sets
 * ForceSuccessful instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.StreamExportDefinitions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Events;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Aggregate
{
    public class StreamExportAggregate : AggregateBase
    {
        private StreamExportSnapshot _snapshot;

        /// <summary>
        /// Both public constructors chain to this one, so the snapshot and every handler
        /// registration exist before events are replayed or added.
        /// </summary>
        private StreamExportAggregate(ILogger logger)
            : base(logger)
        {
            _snapshot = CreateSnapshot<StreamExportSnapshot>(); // needs to go first

            // Processors
            RegisterProcessor<RequestStartExport>(Process);
            RegisterProcessor<SetStartExport>(Process);
            RegisterProcessor<RequestStopExport>(Process);
            RegisterProcessor<SetStopExport>(Process);
            RegisterProcessor<DeleteExport>(Process);

            // Hydrators
            RegisterHydrator<StreamMeasurementExportCreated>(Hydrate);
            RegisterHydrator<StreamLogExportCreated>(Hydrate);
            RegisterHydrator<ExportStartRequested>(Hydrate);
            RegisterHydrator<ExportStopRequested>(Hydrate);
            RegisterHydrator<ExportStarted>(Hydrate);
            RegisterHydrator<ExportStopped>(Hydrate);
            RegisterHydrator<ExportDeleted>(Hydrate);
        }

        /// <summary>
        /// Rebuilds the snapshot by passing the stored events to HydrateWith, which works through
        /// the hydrators registered in the private constructor.
        /// </summary>
        public StreamExportAggregate(IEnumerable<IAggregateEvent> events, ILogger logger) : this(logger)
        {
            HydrateWith(events);
        }

        /// <summary>
        /// Creates a new export. If validation of the command fails, the constructor returns before
        /// any event is added, so the aggregate has no creation event.
        /// </summary>
        public StreamExportAggregate(CreateStreamExport command, ILogger logger)
            : this(logger)
        {
            AddCommandValidations(command);
            if (!IsValid)
                return;

            ICommunicationObject theEvent;

            // IsLog only selects the event type. Both branches copy the same fields and resolve
            // Destination the same way, so a field added to one event class needs its matching
            // assignment in both branches.
            if (command.IsLog)
            {
                var streamExportCreated = ToEvent<StreamLogExportCreated>(command);
                streamExportCreated.DeviceId = command.DeviceId;
                streamExportCreated.FileName = command.FileName;
                streamExportCreated.ChannelId = command.ChannelId;
                streamExportCreated.ExperimentId = command.ExperimentId;
                streamExportCreated.MeasurementId = command.MeasurementId;
                streamExportCreated.ExperimentCellId = command.ExperimentCellId;
                streamExportCreated.CellTag = command.CellTag;
                streamExportCreated.ScriptId = command.ScriptId;
                streamExportCreated.ComposerId = command.ComposerId;
                streamExportCreated.ComposerName = command.ComposerName;
                streamExportCreated.DestinationTemplate = command.DestinationTemplate;
                // GetDestination dereferences DestinationTemplate, so a null template throws here.
                streamExportCreated.Destination = GetDestination(command);
                streamExportCreated.ExperimentName = command.ExperimentName;
                streamExportCreated.HardwareReductionEnabled = command.HardwareReductionEnabled;
                streamExportCreated.CellGroupId = command.CellGroupId;
                streamExportCreated.CellGroupName = command.CellGroupName;
                streamExportCreated.FieldListId = command.FieldListId;
                streamExportCreated.ExportDefinitionId = command.ExportDefinitionId;
                streamExportCreated.ExportSerialisation = command.ExportSerialisation;
                streamExportCreated.ExportName = command.ExportName;
                theEvent = AddEvent(streamExportCreated);
            }
            else
            {
                var streamExportCreated = ToEvent<StreamMeasurementExportCreated>(command);
                streamExportCreated.DeviceId = command.DeviceId;
                streamExportCreated.FileName = command.FileName;
                streamExportCreated.ChannelId = command.ChannelId;
                streamExportCreated.ExperimentId = command.ExperimentId;
                streamExportCreated.MeasurementId = command.MeasurementId;
                streamExportCreated.ExperimentCellId = command.ExperimentCellId;
                streamExportCreated.CellTag = command.CellTag;
                streamExportCreated.ScriptId = command.ScriptId;
                streamExportCreated.ComposerId = command.ComposerId;
                streamExportCreated.ComposerName = command.ComposerName;
                streamExportCreated.DestinationTemplate = command.DestinationTemplate;
                streamExportCreated.Destination = GetDestination(command);
                streamExportCreated.ExperimentName = command.ExperimentName;
                streamExportCreated.HardwareReductionEnabled = command.HardwareReductionEnabled;
                streamExportCreated.CellGroupId = command.CellGroupId;
                streamExportCreated.CellGroupName = command.CellGroupName;
                streamExportCreated.FieldListId = command.FieldListId;
                streamExportCreated.ExportDefinitionId = command.ExportDefinitionId;
                streamExportCreated.ExportSerialisation = command.ExportSerialisation;
                streamExportCreated.ExportName = command.ExportName;
                theEvent = AddEvent(streamExportCreated);
            }

            // With Autostart, the start request is derived from the creation event rather than the
            // command. Its hydrator sets IsStartRequested, so a later RequestStartExport adds
            // nothing.
            if (command.Autostart)
            {
                var exportStartRequested = ToEvent<ExportStartRequested>(theEvent);
                exportStartRequested.StartMeasurementVersionNumber = 0; // Start recording straight away
                AddEvent(exportStartRequested);
            }
        }

        /// <summary>
        /// The setter casts to StreamExportSnapshot, so assigning any other ISnapshot throws
        /// InvalidCastException, while assigning null simply clears the field.
        /// </summary>
        public override ISnapshot Snapshot
        {
            get => _snapshot;
            protected set => _snapshot = (StreamExportSnapshot) value;
        }

        /// <summary>
        /// Adds a start request only from the idle state. A pending request or a running export
        /// turns the command into a no-op that sets ForceSuccessful instead of adding an event.
        /// </summary>
        private void Process(RequestStartExport command)
        {
            if (_snapshot.IsStartRequested)
            {
                ForceSuccessful = true;
                return;
            }

            if (_snapshot.IsStarted)
            {
                ForceSuccessful = true;
                return;
            }

            var exportStartRequested = ToEvent<ExportStartRequested>(command);
            exportStartRequested.StartMeasurementVersionNumber = command.StartMeasurementVersionNumber;
            AddEvent(exportStartRequested);
        }

        /// <summary>
        /// Confirms the start without checking IsStartRequested, so a start can be confirmed with
        /// no prior request. The ExportStarted hydrator clears IsStartRequested and sets IsStarted.
        /// </summary>
        private void Process(SetStartExport command)
        {
            if (_snapshot.IsStarted)
            {
                ForceSuccessful = true;
                return;
            }

            var exportStarted = ToEvent<ExportStarted>(command);
            AddEvent(exportStarted);
        }

        /// <summary>
        /// A stop is requested only when the export is running and no stop is pending. A stop
        /// request sent while only a start is pending is dropped, because IsStarted is still false
        /// at that point.
        /// </summary>
        private void Process(RequestStopExport command)
        {
            if (_snapshot.IsStopRequested)
            {
                ForceSuccessful = true;
                return;
            }

            if (!_snapshot.IsStarted)
            {
                ForceSuccessful = true;
                return;
            }

            var exportStopRequested = ToEvent<ExportStopRequested>(command);
            // A null, empty or whitespace message such as "  " becomes "User requested"; any other
            // text is kept as given.
            exportStopRequested.StopMessage = string.IsNullOrWhiteSpace(command.StopMessage)?"User requested":command.StopMessage;
            exportStopRequested.IsComplete = command.IsComplete;
            AddEvent(exportStopRequested);
        }
        
        /// <summary>
        /// Confirms the stop only for a running export. Its hydrator clears IsStarted and
        /// IsStopRequested and records IsExportComplete, leaving every start flag false so that a
        /// new RequestStartExport is accepted.
        /// </summary>
        private void Process(SetStopExport command)
        {
            if (!_snapshot.IsStarted)
            {
                ForceSuccessful = true;
                return;
            }

            var exportStopped = ToEvent<ExportStopped>(command);
            exportStopped.IsExportComplete = command.IsExportComplete;
            exportStopped.StopMessage = command.StopMessage;
            AddEvent(exportStopped);
        }
        
        /// <summary>
        /// Deleting a running export first adds a stop request, marked incomplete with the message
        /// "Channel deleted", and then the delete event. The delete event is derived from that stop
        /// request when one was added, and from the command otherwise. IsStarted stays true here,
        /// because only ExportStopped clears it.
        /// </summary>
        private void Process(DeleteExport command)
        {
            ICommunicationObject theEvent = command;

            if (_snapshot.IsStarted)
            {
                var exportStopConfirmationRequested = ToEvent<ExportStopRequested>(theEvent);
                exportStopConfirmationRequested.StopMessage = "Channel deleted";
                exportStopConfirmationRequested.IsComplete = false;
                theEvent = AddEvent(exportStopConfirmationRequested);
            }

            var exportDeleted = ToEvent<ExportDeleted>(theEvent);
            AddEvent(exportDeleted);
        }

        /// <summary>
        /// Hydrators only set snapshot flags and ignore the event payload, with the single
        /// exception of IsExportComplete on ExportStopped.
        /// </summary>
        private void Hydrate(StreamMeasurementExportCreated @event)
        {
            _snapshot.IsMeasurementExport = true;
        }
        
        private void Hydrate(StreamLogExportCreated @event)
        {
            _snapshot.IsLogExport = true;
        }
        
        private void Hydrate(ExportStartRequested @event)
        {
            _snapshot.IsStartRequested = true;
        }
        
        private void Hydrate(ExportStopRequested @event)
        {
            _snapshot.IsStopRequested = true;
        }

        /// <summary>
        /// Example trace: creating with Autostart sets IsStartRequested; ExportStarted swaps it for
        /// IsStarted; ExportStopRequested sets IsStopRequested; ExportStopped then clears both
        /// IsStarted and IsStopRequested.
        /// </summary>
        private void Hydrate(ExportStopped @event)
        {
            _snapshot.IsStopRequested = false;
            _snapshot.IsStarted = false;
            _snapshot.IsExportComplete = @event.IsExportComplete;
        }

        private void Hydrate(ExportStarted @event)
        {
            _snapshot.IsStartRequested = false;
            _snapshot.IsStarted = true;
        }
        
        
        private void Hydrate(ExportDeleted @event)
        {
            _snapshot.IsDeleted = true;
        }

        /// <summary>
        /// Builds the export destination from the command's template. Scheme, host, user info and
        /// port are copied into the builder; query and fragment are not.
        /// </summary>
        private Uri GetDestination(CreateStreamExport command)
        {
            Logger.LogInformation("Trying to create Export from Command : {@Command}", command);

            var builder = new UriBuilder
            {
                Scheme = command.DestinationTemplate.Scheme,
                Host = command.DestinationTemplate.Host,
                UserName = command.DestinationTemplate.UserInfo,
                Port = command.DestinationTemplate.Port
            };

            // Uri segments carry their trailing slash, and the root segment is just "/". Removing
            // every "/" and skipping blank results leaves bare names with the root dropped, so
            // each kept segment adds exactly one "/" to the path.
            var segments = command.DestinationTemplate.Segments;
            var path = string.Empty;
            foreach (string segment in segments.Select(item => item.Replace("/", ""))
                .Where(item => !string.IsNullOrWhiteSpace(item)))
            {
                // A segment that exactly equals a placeholder is replaced by the command's value
                // after passing it through ReplaceInvalidChars. Matching is whole-segment and
                // case-sensitive, so "x[CellTag]" is kept literally. Example: segments "exports"
                // and "[CellTag]" with CellTag "A1" give "/exports/A1" if ReplaceInvalidChars
                // leaves "A1" unchanged.
                if (segment == "[ExperimentName]")
                {
                    path = $"{path}/{command.ExperimentName.ReplaceInvalidChars()}";
                    continue;
                }

                if (segment == "[CellTag]")
                {
                    path = $"{path}/{command.CellTag.ReplaceInvalidChars()}";
                    continue;
                }
                
                if (segment == "[ComposerName]")
                {
                    path = $"{path}/{command.ComposerName.ReplaceInvalidChars()}";
                    continue;
                }
                
                if (segment == "[MeasurementId]")
                {
                    // Guid values are first turned into their default 36-character hyphenated form
                    // by ToString().
                    path = $"{path}/{command.MeasurementId.ToString().ReplaceInvalidChars()}";
                    continue;
                }
                
                if (segment == "[ExperimentId]")
                {
                    path = $"{path}/{command.ExperimentId.ToString().ReplaceInvalidChars()}";
                    continue;
                }
                
                if (segment == "[ExperimentCellId]")
                {
                    path = $"{path}/{command.ExperimentCellId.ToString().ReplaceInvalidChars()}";
                    continue;
                }
                
                if (segment == "[CellGroupId]")
                {
                    path = $"{path}/{command.CellGroupId.ToString().ReplaceInvalidChars()}";
                    continue;
                }
                
                if (segment == "[CellGroupName]")
                {
                    path = $"{path}/{command.CellGroupName.ReplaceInvalidChars()}";
                    continue;
                }
                
                if (segment == "[ScriptId]")
                {
                    path = $"{path}/{command.ScriptId.ToString().ReplaceInvalidChars()}";
                    continue;
                }
                
                if (segment == "[ComposerId]")
                {
                    path = $"{path}/{command.ComposerId.ToString().ReplaceInvalidChars()}";
                    continue;
                }

                if (segment == "[FileName]")
                {
                    path = $"{path}/{command.FileName.ReplaceInvalidChars()}";
                    continue;
                }

                // Any other segment is appended as it stands.
                path = $"{path}/{segment}";
            }

            // A template with no non-blank segments leaves path empty, so the URI keeps only the
            // root path.
            builder.Path = path;
            return builder.Uri;
        }
    }
}
