/*
 * Creates stream export commands for new measurements, one per known export definition. A read
 * model of export definition templates is kept in step with definition events: a created event
 * adds an entry with only a name, rename, destination and auto-export events update it, and a
 * deleted event removes it. When a measurement is added to a cell, each template's destination,
 * serialisation, name and auto-export flag are copied into a CreateStreamExport command together
 * with the measurement's details, and the command is handled in-process.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.StreamExportDefinitions;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Aggregate;
using Microsoft.Extensions.Logging;
using MediatR;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentToStreamExportSaga
{
    /// <summary>
    /// One entry per export definition, keyed by the definition's aggregate id. Only the name is
    /// set on creation; serialisation keeps its default value, DestinationTemplate stays null and
    /// AutoExportMeasurement false until the matching events arrive.
    /// </summary>
    [CollectionName(nameof(StreamExportDefinitionTemplates))]
    public class StreamExportDefinitionTemplates : ResponseBase
    {
        public StreamExportDefinitionTemplates(Guid responseId, long versionNumber, string exportName) : base(
            responseId, versionNumber)
        {
            ExportName = exportName;
        }

        public string ExportName { get; set; }
        public ExportSerialisationEnum ExportSerialisation { get; set; }
        public Uri DestinationTemplate { get; set; }
        public bool AutoExportMeasurement { get; set; }
    }


    public class ExperimentToStreamExportSaga : SagaBase
    {
        /// <summary>
        /// Receives each generated CreateStreamExport command directly, one call per export
        /// definition.
        /// </summary>
        private readonly IHandleCommand<CreateStreamExport> _createStreamExportHandler;
        private readonly IReadModelReader<StreamExportDefinitionTemplates> _streamExportReader;
        private readonly IReadModelWriter<StreamExportDefinitionTemplates> _streamExportWriter;

        public ExperimentToStreamExportSaga(IReadModelReader<StreamExportDefinitionTemplates> streamExportReader,
            IReadModelWriter<StreamExportDefinitionTemplates> streamExportWriter,
            IHandleCommand<CreateStreamExport> createStreamExportHandler,
            IAggregatePositionRepository<ExperimentToStreamExportSaga> position,
            ICatchupSubscriptionHandler subscription,
            ILogger<ExperimentToStreamExportSaga> logger,
            IMediator mediator, SagaSettings settings) : base(subscription, logger, mediator, settings)
        {
            _streamExportReader = streamExportReader;
            _streamExportWriter = streamExportWriter;
            _createStreamExportHandler = createStreamExportHandler;
            // Subscribes to events of export definition, execution-channel and stream export
            // aggregates, with the position stored for this saga type.
            Register<ExperimentToStreamExportSaga>(position, new ProjectionSettings(new[]
            {
                typeof(StreamExportDefinitionAggregate),
                typeof(ExperimentExecutionChannelAggregate),
                typeof(StreamExportAggregate)
            }, typeof(ExperimentToStreamExportSaga)));

            subscription.RegisterEventHandler<StreamExportDefinitionCreated>(HandleAsync);
            subscription.RegisterEventHandler<StreamExportDefinitionDeleted>(HandleAsync);
            subscription.RegisterEventHandler<StreamExportDefinitionRenamed>(HandleAsync);
            subscription.RegisterEventHandler<AutoExportStreamActivated>(HandleAsync);
            subscription.RegisterEventHandler<AutoExportStreamDeactivated>(HandleAsync);
            subscription.RegisterEventHandler<ExportDestinationTemplateChanged>(HandleAsync);
            subscription.RegisterEventHandler<MeasurementToCellAdded>(HandleAsync);
        }


        #region Handle Events

        /// <summary>
        /// Single throws when no template exists for the id, so this depends on the created event
        /// having been handled first; the delete, destination and auto-export handlers below rely
        /// on the same.
        /// </summary>
        private Task HandleAsync(StreamExportDefinitionRenamed @event)
        {
            var target = _streamExportReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            target.ExportName = @event.ExportName;
            return _streamExportWriter.UpsertAsync(target);
        }

        private async Task HandleAsync(MeasurementToCellAdded @event)
        {
            // No export commands are generated while RestoreRunning is set, whereas the template
            // handlers still update the read model then.
            if (RestoreRunning)
            {
                return;
            }

            // Every template gets an export, not only those with auto-export on;
            // AutoExportMeasurement only decides Autostart. Example: three definitions, one with
            // auto-export, yield three commands, and just one of them has Autostart true.
            var exportDefinitions = _streamExportReader.Get();
            foreach (var exportDefinition in exportDefinitions)
            {
                // Each export gets a fresh aggregate id, so the commands created for one
                // measurement never share an id.
                var id = Guid.NewGuid();
                var command = @event.ToCommand<CreateStreamExport>(this);
                command.AggregateId = id;
                command.DeviceId = @event.DeviceId;
                command.FileName = @event.FileName;
                command.ChannelId = @event.ChannelId;
                command.CellTag = @event.CellTag;
                // The event's own aggregate id is the experiment cell, while the execution id
                // becomes ExperimentId.
                command.ExperimentCellId = @event.AggregateId;
                command.ExperimentId = @event.ExperimentExecutionId;
                command.ScriptId = @event.ScriptId;
                command.ComposerId = @event.ComposerId;
                command.ComposerName = @event.ComposerName;
                command.DestinationTemplate = exportDefinition.DestinationTemplate;
                command.CorrelationId = @event.CorrelationId;
                command.MeasurementId = @event.MeasurementId;
                // Version 0, IgnoreConcurrency and HardwareReductionEnabled are set the same way
                // on every command, whatever the definition says.
                command.VersionNumber = 0;
                command.ExperimentName = @event.ExperimentName;
                command.IgnoreConcurrency = true;
                command.CellGroupId = @event.CellGroupId;
                command.CellGroupName = @event.CellGroupName;
                command.FieldListId = @event.FieldListId;
                command.ExportDefinitionId = exportDefinition.ResponseId;
                command.ExportSerialisation = exportDefinition.ExportSerialisation;
                command.ExportName = exportDefinition.ExportName;
                command.HardwareReductionEnabled = true;
                command.IsLog = @event.IsLogfile;
                command.Autostart = exportDefinition.AutoExportMeasurement;

                // Commands are handled one after another; an exception ends the loop, so later
                // definitions get no export for this measurement.
                await _createStreamExportHandler.HandleAsync(command).ConfigureAwait(false);
            }
        }


        /// <summary>
        /// Starts a template from the definition's id, version and name; the remaining fields come
        /// from later events.
        /// </summary>
        private Task HandleAsync(StreamExportDefinitionCreated @event)
        {
            var target = new StreamExportDefinitionTemplates(@event.AggregateId, @event.VersionNumber,
                @event.ExportName);
            return _streamExportWriter.UpsertAsync(target);
        }

        private Task HandleAsync(StreamExportDefinitionDeleted @event)
        {
            var target = _streamExportReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            return _streamExportWriter.DeleteAsync(target);
        }

        /// <summary>
        /// Destination and serialisation are replaced together by this one event.
        /// </summary>
        private Task HandleAsync(ExportDestinationTemplateChanged @event)
        {
            var target = _streamExportReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            target.DestinationTemplate = @event.DestinationTemplate;
            target.ExportSerialisation = @event.ExportSerialisation;
            return _streamExportWriter.UpsertAsync(target);
        }

        private Task HandleAsync(AutoExportStreamDeactivated @event)
        {
            var target = _streamExportReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            target.AutoExportMeasurement = false;
            return _streamExportWriter.UpsertAsync(target);
        }

        private Task HandleAsync(AutoExportStreamActivated @event)
        {
            var target = _streamExportReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            target.AutoExportMeasurement = true;
            return _streamExportWriter.UpsertAsync(target);
        }

        #endregion
    }
}
