/*
 * Keeps a field-list read model and the shared experiment cache in step with field-list events. It
 * also links each measurement announced by a device to an output field list, then asks the channel
 * aggregate to prepare that measurement. A FieldListForMeasurementPrepared event does one of two
 * things. It either shares the list of a pending measurement for the same file, or it finds an
 * equal cached output list or creates one with default string-to-integer mappings, records the
 * measurement as waiting and sends CompleteFieldList. When FieldListCompleted arrives, each
 * waiting measurement on that list gets a PrepareMeasurement built from the cached fields, and its
 * waiting record is deleted. Field and mapping events rewrite the stored list and then rebuild its
 * cache entry.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Experiments;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification.Graph;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.Graph;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StringIntegerMappings.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StringIntegerMappings.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentExecutions;
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using INotification = SollaRix.Server.Contract.Notification.SignalR.INotification;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.MeasurementHeaderDevice
{
    /// <summary>
    /// Runs on the base class's catch-up subscription. Every handler is private and is reached only
    /// through the registrations made in the constructor.
    /// </summary>
    public class MeasurementHeaderDeviceSaga : SagaBase
    {
        private readonly ILogger<MeasurementHeaderDeviceSaga> _logger;
        private readonly IReadModelReader<MeasurementHeaderFieldList> _fieldListReader;
        private readonly IReadModelWriter<MeasurementHeaderFieldList> _fieldListWriter;
        /// <summary>
        /// Waiting measurements. There is one record per announced measurement, holding its file,
        /// channel, device and header fields until its field list is completed.
        /// </summary>
        private readonly IReadModelReader<MeasurementHeaderWaiting> _prepareReader;
        private readonly IReadModelWriter<MeasurementHeaderWaiting> _prepareWriter;
        /// <summary>
        /// Default string-to-integer mappings, one row per field name, copied onto matching Text
        /// fields when a new list is created.
        /// </summary>
        private readonly IReadModelReader<MeasurementHeaderDefaultMapping> _mappingReader;
        private readonly IReadModelWriter<MeasurementHeaderDefaultMapping> _mappingWriter;
        private readonly IHandleCommand<PrepareMeasurement> _prepareMeasurement;
        private readonly IHandleCommand<CreateFieldList> _createFieldList;
        private readonly IHandleCommand<CompleteFieldList> _completeFieldList;
        private readonly IHandleCommand<AddStringFieldMapper> _addStringFieldMapper;
        /// <summary>
        /// Shared cache keyed by field list id. The saga writes FieldListCache and reads it back,
        /// both to find reusable output lists and to build PrepareMeasurement commands.
        /// </summary>
        private readonly IExperimentExecutionCache _experimentCache;
        private readonly INotification _notification;

        public MeasurementHeaderDeviceSaga(
            ILogger<MeasurementHeaderDeviceSaga> logger,
            IReadModelReader<MeasurementHeaderFieldList> fieldListReader,
            IReadModelWriter<MeasurementHeaderFieldList> fieldListWriter,
            IReadModelReader<MeasurementHeaderWaiting> prepareReader,
            IReadModelWriter<MeasurementHeaderWaiting> prepareWriter,
            IReadModelReader<MeasurementHeaderDefaultMapping> mappingReader,
            IReadModelWriter<MeasurementHeaderDefaultMapping> mappingWriter,
            IHandleCommand<PrepareMeasurement> prepareMeasurement, IHandleCommand<CreateFieldList> createFieldList,
            IHandleCommand<CompleteFieldList> completeFieldList, IHandleCommand<AddStringFieldMapper> addStringFieldMapper,
            IExperimentExecutionCache experimentCache,
            INotification notification,
            ICatchupSubscriptionHandler subscription,
            IAggregatePositionRepository<MeasurementHeaderDeviceSaga> position,
            IMediator mediator, SagaSettings settings)
            : base(subscription, logger, mediator, settings)
        {
            _logger = logger;
            _fieldListReader = fieldListReader;
            _fieldListWriter = fieldListWriter;
            _prepareReader = prepareReader;
            _prepareWriter = prepareWriter;
            _mappingReader = mappingReader;
            _mappingWriter = mappingWriter;
            _prepareMeasurement = prepareMeasurement;
            _createFieldList = createFieldList;
            _completeFieldList = completeFieldList;
            _addStringFieldMapper = addStringFieldMapper;
            _experimentCache = experimentCache;
            _notification = notification;
            // Registers with the position repository and the three aggregate types whose events
            // this saga consumes.
            Register(position, new ProjectionSettings(new List<Type>
            {
                typeof(ExperimentExecutionChannelAggregate),
                typeof(FieldListAggregate),
                typeof(StringIntegerMappingAggregate)
            }, typeof(MeasurementHeaderDeviceSaga)));
            // Each RegisterEventHandler binds one event type to the matching HandleAsync overload.
            // An event type not listed here never reaches this saga.
            subscription.RegisterEventHandler<FieldListForMeasurementPrepared>(HandleAsync);

            subscription.RegisterEventHandler<FieldListCreated>(HandleAsync);
            subscription.RegisterEventHandler<FieldListDeleted>(HandleAsync);
            subscription.RegisterEventHandler<FieldListRenamed>(HandleAsync);
            subscription.RegisterEventHandler<FieldListTypeChanged>(HandleAsync);
            subscription.RegisterEventHandler<FieldListCompleted>(HandleAsync);

            subscription.RegisterEventHandler<FieldCreated>(HandleAsync);
            subscription.RegisterEventHandler<FieldRenamed>(HandleAsync);
            subscription.RegisterEventHandler<FieldValueTypeChanged>(HandleAsync);
            subscription.RegisterEventHandler<FieldUnitChanged>(HandleAsync);
            subscription.RegisterEventHandler<FieldDeleted>(HandleAsync);


            subscription.RegisterEventHandler<StringFieldMapperAdded>(HandleAsync);
            subscription.RegisterEventHandler<StringFieldMapperChanged>(HandleAsync);

            // DefaultMappingCreated fills the default-mapping read model that
            // AddStringToIntegerMappingIfRequiredAsync later copies onto new lists.
            subscription.RegisterEventHandler<DefaultMappingCreated>(HandleAsync);
        }

        /// <summary>
        /// Writes a cache entry for every stored field list before the base call runs. Any
        /// exception is logged and swallowed; if it is thrown inside the loop, the base call is
        /// skipped as well.
        /// </summary>
        public override async Task AllReadmodelsLiveAsync()
        {
            try
            {
                // ToList reads the read model once, so the logged count equals the number of lists
                // passed to UpdateFieldListCache.
                var fieldLists = _fieldListReader.Get().ToList();
                _logger.LogInformation("Adding {Count} FieldLists to ExperimentCache:", fieldLists.Count);
                foreach (var item in fieldLists)
                    UpdateFieldListCache(item);
                await base.AllReadmodelsLiveAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error in Setting all Readmodels live");
            }
        }

        private async Task HandleAsync(FieldListForMeasurementPrepared @event)
        {
            // Both branches below set FieldListApproved and FieldListId on this record before
            // storing it, so it is never written without a list.
            var prepareInfo = new MeasurementHeaderWaiting(@event.MeasurementId, 0,
                @event.AggregateId,
                @event.File, @event.ChannelId, @event.DeviceId, @event.Time, @event.MsgCount, @event.HeaderFields);
            // Only approved waiting records count, and file names compare case-insensitively, e.g.
            // a waiting "Out.csv" matches an event file "OUT.CSV". Such a record means a list for
            // this file is already chosen and still waiting for completion.
            var prepareList = _prepareReader.Get().Where(m =>
                m.FieldListApproved &&
                m.FileName.ToLowerInvariant() == @event.File.ToLowerInvariant()).ToList();

            // No pending measurement for this file, so find an equal cached output list or create
            // a new one.
            if (prepareList.Count == 0)
            {
                _logger.LogInformation("FieldListForMeasurementPrepared: Measurements for output:{Output} have no fieldlist yet, try fetch or create now..", @event.File);
                var (fieldListId, createdNew) = await CheckCreateFieldListAsync(@event, @event.HeaderFields, @event.File, @event.MsgCount, @event.Time)
                    .ConfigureAwait(false);
                _logger.LogInformation("FieldListForMeasurementPrepared: CheckCreateFieldListAsync returned: fieldlistId:{Id}, created new:{CreatedNew}",
                    fieldListId, createdNew);

                // The FieldListCompleted handler finds measurements only through waiting records
                // carrying its FieldListId, so this record must hold the chosen id.
                prepareInfo.FieldListApproved = true;
                prepareInfo.FieldListId = fieldListId;
                await _prepareWriter.UpsertAsync(prepareInfo).ConfigureAwait(false);

                // CompleteFieldList is sent whether the list was just created or found in the
                // cache. Its AggregateId is the chosen list, not the event's aggregate.
                var completeCommand = @event.ToCommand<CompleteFieldList>(this);
                completeCommand.AggregateId = fieldListId;
                completeCommand.IgnoreConcurrency = true;

                // We can send the command to the aggregate directly as the created fieldlists are mapped to the same exp. device channel as the
                // prepared measurement
                await _completeFieldList.HandleAsync(completeCommand).ConfigureAwait(false);
                // Tells clients that the script for this measurement is Preparing. Only this
                // branch sends the message.
                await _notification.NotifyAsync(new ScriptStartingStateMessage
                {
                    MeasurementId = @event.MeasurementId,
                    ComposerId = @event.ComposerId,
                    ExperimentCellId = @event.AggregateId,
                    StartingState = ScriptStartingEnum.Preparing,
                    Text = $"Processing {@event.File}"
                }).ConfigureAwait(false);
            }
            else if (prepareList.Count > 0)
            {
                // A list for this file is already pending, so this measurement takes the first
                // record's FieldListId and sends no CompleteFieldList of its own. It is prepared
                // when the FieldListCompleted for that shared list is handled.
                _logger.LogInformation("FieldListForMeasurementPrepared: Already found {Count} measurements for output:{Output}, share the fieldlist for the current measurement", prepareList.Count, @event.File);
                prepareInfo.FieldListApproved = true;
                prepareInfo.FieldListId = prepareList.First().FieldListId;
                await _prepareWriter.UpsertAsync(prepareInfo).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Turns every waiting measurement on the completed list into a PrepareMeasurement command,
        /// then deletes its waiting record.
        /// </summary>
        private async Task HandleAsync(FieldListCompleted @event)
        {
            var prepareList = _prepareReader.Get().Where(item => item.FieldListId == @event.AggregateId).ToList();
            
            // A completion with no waiting measurements only logs an error and sends nothing.
            if (prepareList.Count <= 0)
            {
                _logger.LogError("FieldListCompleted: No measurements to prepare for fieldlist:{Id}", @event.AggregateId);
                return;
            }

            _logger.LogTrace(
                "FieldListCompleted: Now sending PrepareMeasurement for {Count} Measurements on fieldList:{Id}, Name:{Output}",
                prepareList.Count, @event.AggregateId, prepareList.First().FileName);

            foreach (var prepareInfo in prepareList)
            {
                _logger.LogTrace(
                    "          PrepareMeasurement for Measurement:{MId} FieldList:{Id}, File:{FileName}, Fields count:{Count}",
                    prepareInfo.ResponseId, prepareInfo.FieldListId, prepareInfo.FileName, prepareInfo.HeaderFields.Count);
                // A cache miss is logged but not fatal. The command is still sent, with an empty
                // field list and empty mappings.
                if (_experimentCache.FieldListCache.TryGetValue(prepareInfo.FieldListId, out var currentFieldlist))
                {
                    _logger.LogTrace("MeasurementPrepared: got fieldlist from cache, Name:{Name}, Id:{Id}, field count:{Count}", currentFieldlist.Name, prepareInfo.FieldListId, currentFieldlist.Fields.Count);
                }
                else
                {
                    _logger.LogError("MeasurementPrepared: Could not get Fieldlist (Id:{Id}) from ExperimentCache!", prepareInfo.FieldListId);   
                }

                // Apart from what ToCommand copies from the event, every value comes from the
                // waiting record; AggregateId is the experiment cell stored with it.
                var prepare = @event.ToCommand<PrepareMeasurement>(this);
                prepare.AggregateId = prepareInfo.ExperimentCellId;
                prepare.FieldListId = prepareInfo.FieldListId;
                prepare.MeasurementId = prepareInfo.ResponseId;
                prepare.DeviceId = prepareInfo.DeviceId;
                prepare.ChannelId = prepareInfo.ChannelId;
                prepare.File = prepareInfo.FileName;
                
                // Each field's ValueType is converted from the cached FieldType.
                // ToMeasurementFieldType throws for an undefined value, which ends this handler.
                prepare.FieldDetailsList = currentFieldlist != null
                    ? currentFieldlist.Fields.Select(fl => new FieldDetails
                    {
                        FieldName = fl.Name, Unit = fl.Unit, FieldId = fl.FieldId, ValueType = ToMeasurementFieldType(fl.FieldType)
                    }).ToList()
                    : new List<FieldDetails>();
                        
                // Keeps only fields with at least one mapping and keys the result by FieldId.
                // Grouping first means a FieldId that appears twice keeps its first mapping
                // instead of making ToDictionary throw. Example: id1 with {"on":1,"off":0} and id2
                // with no mappings give {id1: {"on":1,"off":0}}.
                prepare.StringIntegerMapping = currentFieldlist != null
                    ? currentFieldlist.Fields
                        .Where(item => item.StringIntegerMapping.Any())
                        .GroupBy(field => field.FieldId, (key, field) =>
                            new {Mapping = field.First().StringIntegerMapping, FieldId = key})
                        .ToDictionary(key => key.FieldId, value => value.Mapping)
                    : new Dictionary<Guid, Dictionary<string, int>>();
                
                prepare.IgnoreConcurrency = true;
                await _prepareMeasurement.HandleAsync(prepare).ConfigureAwait(false);
                // The waiting record is deleted only after the command handler returns. If
                // HandleAsync throws, this record and those later in the list stay stored.
                await _prepareWriter.DeleteAsync(prepareInfo).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Each list handler below follows the same steps: load the list with Single (which throws
        /// if the id is absent or duplicated in the read model), apply the change, copy the event's
        /// version, upsert, then rebuild the cache entry from the stored object.
        /// </summary>
        private async Task HandleAsync(FieldListTypeChanged @event)
        {
            var fieldList = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            fieldList.FieldListType = @event.FieldListType;
            fieldList.VersionNumber = @event.VersionNumber;
            await _fieldListWriter.UpsertAsync(fieldList).ConfigureAwait(false);
            UpdateFieldListCache(fieldList);
        }

        private async Task HandleAsync(FieldListCreated @event)
        {
            var fieldList = new MeasurementHeaderFieldList(@event.AggregateId, @event.VersionNumber, @event.Name, @event.FieldListType);
            foreach (var field in @event.Fields)
            {
                fieldList.Fields.Add(new MeasurementHeaderField(field.FieldId, field.Name, field.Unit, field.FieldType));
                // Setting the version inside the loop gives the same value as setting it once.
                // With no fields, the version passed to the constructor already holds it.
                fieldList.VersionNumber = @event.VersionNumber;
            }

            await _fieldListWriter.UpsertAsync(fieldList).ConfigureAwait(false);
            UpdateFieldListCache(fieldList);
        }

        private async Task HandleAsync(FieldListRenamed @event)
        {
            var fieldList = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            fieldList.Name = @event.Name;
            fieldList.VersionNumber = @event.VersionNumber;
            await _fieldListWriter.UpsertAsync(fieldList).ConfigureAwait(false);
            UpdateFieldListCache(fieldList);
        }
        
        private async Task HandleAsync(FieldListDeleted @event)
        {
            var fieldList = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            await _fieldListWriter.DeleteAsync(fieldList).ConfigureAwait(false);
            // The read-model row is already deleted here. A missing cache entry is only logged.
            RemoveFromFieldListCache(fieldList);
        }
        
        private async Task HandleAsync(FieldCreated @event)
        {
            var fieldList = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            fieldList.Fields.Add(new MeasurementHeaderField(@event.FieldId, @event.Name, @event.Unit, @event.FieldType));
            fieldList.VersionNumber = @event.VersionNumber;
            await _fieldListWriter.UpsertAsync(fieldList).ConfigureAwait(false);
            UpdateFieldListCache(fieldList);
        }
        
        private async Task HandleAsync(FieldDeleted @event)
        {
            var fieldList = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            // Single throws if the field id is missing, so a FieldDeleted for an unknown field
            // leaves the stored list and cache unchanged.
            var deleteField = fieldList.Fields.Single(item => item.FieldId == @event.FieldId);
            fieldList.Fields.Remove(deleteField);
            fieldList.VersionNumber = @event.VersionNumber;
            await _fieldListWriter.UpsertAsync(fieldList).ConfigureAwait(false);
            UpdateFieldListCache(fieldList);
        }

        private async Task HandleAsync(FieldUnitChanged @event)
        {
            var fieldList = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            var field = fieldList.Fields.Single(item => item.FieldId == @event.FieldId);
            field.Unit = @event.Unit;
            fieldList.VersionNumber = @event.VersionNumber;
            await _fieldListWriter.UpsertAsync(fieldList).ConfigureAwait(false);
            UpdateFieldListCache(fieldList);
        }
        
        private async Task HandleAsync(FieldRenamed @event)
        {
            var fieldList = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            var field = fieldList.Fields.Single(item => item.FieldId == @event.FieldId);
            field.Name = @event.Name;
            fieldList.VersionNumber = @event.VersionNumber;
            await _fieldListWriter.UpsertAsync(fieldList).ConfigureAwait(false);
            UpdateFieldListCache(fieldList);
        }

        private async Task HandleAsync(FieldValueTypeChanged @event)
        {
            var fieldList = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            var field = fieldList.Fields.Single(item => item.FieldId == @event.FieldId);
            field.FieldType = @event.Type;
            fieldList.VersionNumber = @event.VersionNumber;
            await _fieldListWriter.UpsertAsync(fieldList).ConfigureAwait(false);
            UpdateFieldListCache(fieldList);
        }

        private async Task HandleAsync(StringFieldMapperAdded @event)
        {
            var fieldList = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            var field = fieldList.Fields.Single(item => item.FieldId == @event.FieldId);
            // Add is used here, while the Changed handler assigns through the indexer to replace
            // the value of an existing string.
            field.StringIntegerMapping.Add(@event.StringValue, @event.IntegerValue);
            fieldList.VersionNumber = @event.VersionNumber;
            await _fieldListWriter.UpsertAsync(fieldList).ConfigureAwait(false);
            UpdateFieldListCache(fieldList);
        }

        private async Task HandleAsync(StringFieldMapperChanged @event)
        {
            var fieldList = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            var field = fieldList.Fields.Single(item => item.FieldId == @event.FieldId);
            field.StringIntegerMapping[@event.StringValue] = @event.IntegerValue;
            fieldList.VersionNumber = @event.VersionNumber;
            await _fieldListWriter.UpsertAsync(fieldList).ConfigureAwait(false);
            UpdateFieldListCache(fieldList);
        }
        
        private Task HandleAsync(DefaultMappingCreated @event)
        {
            // Rows are found by field name alone. The first event for a name creates the row with
            // that event's aggregate id and version, and later events only append pairs.
            // SingleOrDefault throws if two rows share a name, and a repeated pair is appended
            // again rather than merged.
            var mapping = _mappingReader.Get().SingleOrDefault(m => m.FieldName == @event.FieldName) ??
                          new MeasurementHeaderDefaultMapping(@event.AggregateId, @event.VersionNumber, @event.FieldName);
            mapping.Mappings.Add(new MappedString {Value = @event.StringValue, Integer = @event.IntegerValue});
            return _mappingWriter.UpsertAsync(mapping);
        }
        
        /// <summary>
        /// Builds a fresh cache entry from the read-model list each time instead of editing the
        /// cached one. Names are lowercased in the cache, e.g. "Out.CSV" is cached as "out.csv",
        /// and that is the FileName GetCurrentCachedOutputFieldLists reports.
        /// </summary>
        private void UpdateFieldListCache(MeasurementHeaderFieldList fieldList)
        {
            _logger.LogTrace("Entering UpdateFieldListCache, now adding/updating fieldlist Id:{Id}, name:{Name}, field count:{Count}", fieldList.ResponseId, fieldList.Name, fieldList.Fields.Count);
            var newCachedFieldList = new ExperimentFieldList(fieldList.ResponseId, fieldList.Name.ToLowerInvariant(),
                fieldList.FieldListType)
            {
                Fields = fieldList.Fields.Select(item => new ExperimentField(item.FieldId, item.Name, item.Unit,
                    item.FieldType, item.StringIntegerMapping)).ToList()
            };
            if (_experimentCache.FieldListCache.ContainsKey(fieldList.ResponseId))
            {
                // TryUpdate replaces the entry only if it is still the instance just read; if
                // another writer swapped it in between, the update is skipped and logged. If the
                // entry disappears between ContainsKey and TryGetValue, nothing is written and the
                // method returns.
                if (_experimentCache.FieldListCache.TryGetValue(fieldList.ResponseId, out var currentFielddList))
                {
                    if (!_experimentCache.FieldListCache.TryUpdate(fieldList.ResponseId, newCachedFieldList,
                            currentFielddList))
                    {
                        _logger.LogError("Could not update FieldList, Id:{Id}, Name:{Name} in FieldListCache!",
                            fieldList.ResponseId, fieldList.Name);
                    }
                }
                _logger.LogTrace("Leaving UpdateFieldListCache, the cache contains {Count} fieldlists", _experimentCache.FieldListCache.Count);
                return;
            }
            // TryAdd fails only when another writer added this id after the ContainsKey check.
            if (!_experimentCache.FieldListCache.TryAdd(fieldList.ResponseId, newCachedFieldList))
            {
                _logger.LogError("Could not add FieldList, Id:{Id}, Name:{Name} to FieldListCache!",
                    fieldList.ResponseId, fieldList.Name);
            }
            _logger.LogTrace("Leaving UpdateFieldListCache, the cache contains {Count} fieldlists", _experimentCache.FieldListCache.Count);
        }

        private void RemoveFromFieldListCache(MeasurementHeaderFieldList fieldList)
        {
            if (!_experimentCache.FieldListCache.TryRemove(fieldList.ResponseId, out _))
            {
                _logger.LogError("Could not remove FieldList, Id:{Id}, Name:{Name} from ExperimentCache!",
                    fieldList.ResponseId, fieldList.Name);              
            }
        }
        
        /// <summary>
        /// Builds a candidate list from the header with a fresh id, then looks for the first cached
        /// output list equal to it under MeasurementFieldList's == operator. On a match, the cached
        /// id is returned with isNew false. Otherwise a list is created under the candidate's fresh
        /// id, and that id is returned with isNew true.
        /// </summary>
        private async
            Task<(Guid fieldListId, bool isNew)> CheckCreateFieldListAsync(ICommunicationObject @event,
                IList<HeaderFieldType> headerFields, string fileName, string msgCount, string time)
        {
            var currentList = GetCurrentFieldListFromHeader(headerFields, fileName, msgCount, time);
            var originalFieldLists = GetCurrentCachedOutputFieldLists();
            var fieldListId = currentList.FieldListId;
      
            var compatibleList = originalFieldLists
                        .FirstOrDefault(item => item == currentList);
            if (compatibleList == null)
            {
                _logger.LogWarning("No compatible FieldList found for {FileName}, creating new..", fileName);
                await CreateFieldsAndFieldListAsync(@event,fileName, originalFieldLists, currentList).ConfigureAwait(false);
                return (fieldListId, true);
            }
            fieldListId = compatibleList.FieldListId;
            _logger.LogInformation("Found compatible FieldList Id:{FieldListId}, FileName:{FileName}", compatibleList.FieldListId, compatibleList.FileName);
            return (fieldListId, false);
        }

        /// <summary>
        /// Logs every cached output list and the requested one, each field as name[unit](type),
        /// e.g. "out.csv: Voltage[V](Decimal),State[](Text)", then delegates the creation.
        /// </summary>
        private Task CreateFieldsAndFieldListAsync(ICommunicationObject @event,string fileName,
            List<MeasurementFieldList> originalFieldLists, MeasurementFieldList measurementFieldList)
        {
            var message = new StringBuilder();
            message.AppendLine("Existing FieldList(s):");
            foreach (var item in originalFieldLists)
            {
                message.Append(item.FileName);
                message.Append(": ");
                message.AppendLine(string.Join(",",item.MeasurementFields.Select(item => $"{item.Name}[{item.Unit}]({item.FieldType})")));
            }
            message.AppendLine("Requested FieldList:");
            message.Append(measurementFieldList.FileName);
            message.Append(": ");
            message.AppendLine(string.Join(",",measurementFieldList.MeasurementFields.Select(item => $"{item.Name}[{item.Unit}]({item.FieldType})")));
            _logger.LogTrace("{LogMessage}", message.ToString());
            
            return CreateFieldListAsync(@event, fileName , measurementFieldList);
        }
        
        /// <summary>
        /// Each header field gets a new FieldId and a FieldType parsed from its type string. The
        /// command creates an Output, non-composer list named after the file, under the id chosen
        /// in CheckCreateFieldListAsync.
        /// </summary>
        private async Task CreateFieldListAsync(ICommunicationObject @event, string fileName, MeasurementFieldList measurementFieldList)
        {
            var fields = measurementFieldList.MeasurementFields.Select(field => new {field, fieldtype = ToFieldType(field.FieldType)})
                            .Select(a => new Field(Guid.NewGuid(), a.field.Name, a.field.Unit, a.fieldtype)).ToList();
            
            var createFieldListCommand = @event.ToCommand<CreateFieldList>(this);
            createFieldListCommand.AggregateId = measurementFieldList.FieldListId;
            createFieldListCommand.IsComposerRelated = false;
            // Both publish flags are derived by the helper from the header fields alone.
            createFieldListCommand.CanPublishLiveVoltageCurrentData =
                ExperimentCustomScriptHelper.CanPublishVoltageAndCurrentData(measurementFieldList.MeasurementFields);
            createFieldListCommand.CanPublishLiveConnectionMatrixData =
                ExperimentCustomScriptHelper.CanPublishConnectionMatrixData(measurementFieldList.MeasurementFields);
            createFieldListCommand.Name = fileName;
            createFieldListCommand.FieldListType = FieldListTypeEnum.Output;
            createFieldListCommand.Fields = fields;
            createFieldListCommand.IgnoreConcurrency = true;
            
            var results =  await _createFieldList.HandleAsync(
               createFieldListCommand)
                .ConfigureAwait(false);
            // A rejected create throws. That ends the FieldListForMeasurementPrepared handler
            // before the waiting record is stored or CompleteFieldList is sent, and no default
            // mappings are added.
            if (!results.IsSuccessful)
            {
                _logger.LogError("Could not generate {@Results}", results.ValidationResults);
                throw new Exception("Could not generate FieldList.");
            }

            await AddStringToIntegerMappingIfRequiredAsync(@event, fields, measurementFieldList.FieldListId).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Copies default mappings onto Text fields whose name equals a mapping's FieldName
        /// exactly, case included. For example, a Text field "State" with defaults
        /// {"Open":1,"Closed":2} yields two AddStringFieldMapper commands, while a Decimal field
        /// "State" yields none. A failed mapping is logged and the rest continue.
        /// </summary>
        private async Task AddStringToIntegerMappingIfRequiredAsync(ICommunicationObject @event, 
            IEnumerable<Field> fields, Guid fieldListId)
        {
            var defaultMappings = _mappingReader.Get().ToList();

            foreach (var field in fields)
            {
                var stringIntMappings =
                    //match field name and text fields from defaults
                    defaultMappings
                        .Where(defaultMapping =>
                            field.FieldType == FieldType.Text && field.Name == defaultMapping.FieldName) 
                        .SelectMany(defaultMapping => defaultMapping.Mappings);

                foreach (var mapping in stringIntMappings)
                {
                    var fieldMapperCommand = @event.ToCommand<AddStringFieldMapper>(this);
                    fieldMapperCommand.AggregateId = fieldListId;
                    fieldMapperCommand.FieldId = field.FieldId;
                    fieldMapperCommand.StringValue = mapping.Value;
                    fieldMapperCommand.IntegerValue = mapping.Integer;
                    fieldMapperCommand.IgnoreConcurrency = true;

                    var mapperResults = await _addStringFieldMapper.HandleAsync(fieldMapperCommand)
                        .ConfigureAwait(false);
                    if (!mapperResults.IsSuccessful)
                    {
                        _logger.LogError("Error handling command AddStringFieldMapper, {@Results}",
                            mapperResults.ValidationResults);
                    }
                }
            }
        }
  
        /// <summary>
        /// Copies only each header field's type, name and unit; Id stays unset, unlike in the
        /// cached lists. FieldListId is a fresh Guid, which becomes the new list's id if no cached
        /// list matches.
        /// </summary>
        private MeasurementFieldList GetCurrentFieldListFromHeader(IList<HeaderFieldType> headerFields,
            string fileName, string msgCount,
            string time)
        {
            var prepareNew = new MeasurementFieldList
            {
                FieldListId = Guid.NewGuid(),
                MeasurementFields = headerFields.Select(item => new MeasurementField
                {
                    FieldType = item.FieldType, Name = item.Name, Unit = item.Unit
                }).ToList(),
                FileName = fileName,
                MsgCount = msgCount,
                Time = time
            };
            return prepareNew;
        }

        /// <summary>
        /// Converts the cache into MeasurementFieldList form, skipping lists that are not Output.
        /// Re-reading each key means a list removed meanwhile is logged and skipped. FieldType is
        /// written with ToString, the enum name such as "Decimal", not the header's own string.
        /// </summary>
        private List<MeasurementFieldList> GetCurrentCachedOutputFieldLists()
        {
            var fieldLists = new List<MeasurementFieldList>();
            foreach (var item in _experimentCache.FieldListCache.Keys)
            {
                if (_experimentCache.FieldListCache.TryGetValue(item, out var fieldList))
                {
                    // Only Output lists are candidates for reuse.
                    if(fieldList.FielListType != FieldListTypeEnum.Output)
                        continue;
                    fieldLists.Add(new MeasurementFieldList
                    {
                        FieldListId = fieldList.FieldListId, FileName = fieldList.Name,
                        MeasurementFields = fieldList.Fields.Select(field =>
                            new MeasurementField
                            {
                                FieldType = field.FieldType.ToString(), Name = field.Name, Unit = field.Unit, Id = field.FieldId
                            }).ToList()
                    });
                }
                else
                {
                    _logger.LogError("Could not get FieldList {Id} from ExperimentCache!", item);
                }
            }
           
            return fieldLists;
        }

        /// <summary>
        /// Matching is case-insensitive through ToLower. Any other string, such as "float", becomes
        /// Text.
        /// </summary>
        private FieldType ToFieldType(string fieldType)
        {
            return fieldType.ToLower() switch
            {
                "text" => FieldType.Text,
                "decimal" => FieldType.Decimal,
                "integer" => FieldType.Integer,
                "timespan" => FieldType.Timespan,
                _ => FieldType.Text
            };
        }
        
        /// <summary>
        /// Maps the four field types one to one. An undefined enum value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private MeasurementValueType ToMeasurementFieldType(FieldType fieldType)
        {
            return fieldType switch
            {
                FieldType.Text => MeasurementValueType.Text,
                FieldType.Decimal => MeasurementValueType.Decimal,
                FieldType.Integer => MeasurementValueType.Integer,
                FieldType.Timespan => MeasurementValueType.Timespan,
                _ => throw new ArgumentOutOfRangeException(nameof(fieldType), fieldType, null)
            };
        }
    }
}
