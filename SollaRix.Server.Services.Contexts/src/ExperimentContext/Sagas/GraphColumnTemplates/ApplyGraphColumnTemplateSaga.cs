/*
 * Keeps graph column templates, a copy of field lists and a per-experiment record of started
 * scripts in read models, and uses them to build graphs for a started experiment from the template
 * named by DefaultTemplateName. ExperimentStarted stores one record per experiment. Each script in
 * it gets template field-list names whose ids are not yet known, and the handler sends the
 * expected series counts. Each MeasurementPrepared stores its measurement, resolves one field-list
 * name the first time it is seen, and then creates graphs, series and layouts through command
 * handlers. Series definitions and measurements are paired in CheckAssignMeasurementToSeriesAsync
 * whichever arrives first. The lookups use Single, so MeasurementPrepared for an experiment needs
 * its ExperimentStarted record and the default template to exist already.
 */
#nullable enable
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification.Graph;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.Graph;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands.ApplySettings;
using SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.LinkGraphToGraphColumn;
using SollaRix.Server.Services.Contexts.ExperimentContext.Queries.GraphColumnTemplates;
using MediatR;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellGrids;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Queries.FieldLists;
using FieldType = SollaRix.Server.Contract.Notification.Graph.FieldType;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.GraphColumnTemplates
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class ApplyGraphColumnTemplateSaga : SagaBase
    {
        /// <summary>
        /// Read models of templates and template names, the saga's own copy of field lists, and the
        /// per-experiment started-script records that hold the saga's progress between events.
        /// </summary>
        private readonly ILogger<ApplyGraphColumnTemplateSaga> _logger;
        private readonly IReadModelReader<Queries.GraphColumnTemplates.GraphColumnTemplate> _reader;
        private readonly IReadModelWriter<Queries.GraphColumnTemplates.GraphColumnTemplate> _writer;
        private readonly IReadModelReader<GraphColumnTemplateInfo> _infoReader;
        private readonly IReadModelWriter<GraphColumnTemplateInfo> _infoWriter;
        private readonly IReadModelReader<GraphColumnTemplateFieldList> _fieldListReader;
        private readonly IReadModelWriter<GraphColumnTemplateFieldList> _fieldListWriter;
        private readonly IReadModelReader<GraphColumnTemplateStartedExperimentInfo> _startedExperimentInfoReader;
        private readonly IReadModelWriter<GraphColumnTemplateStartedExperimentInfo> _startedExperimentInfoWriter;
        /// <summary>
        /// Command handlers the saga sends commands to: graph creation in a column, series
        /// creation, measurement assignment, expected series counts and graph layout.
        /// </summary>
        private readonly IHandleCommand<CreateAndLinkToGraphColumn> _createGraphAndLinkToGraphColumnHandler;
        private readonly IHandleCommand<ApplyGraphSettings> _applyGraphSettings;
        private readonly IHandleCommand<Aggregates.Graphs.Commands.AssignMeasurementToSeries> _assignMeasurementToSeries;
        private readonly IHandleCommand<DeliverExpectedSeriesToCreate> _deliverExpectedSeriesToCreate;
        private readonly IHandleCommand<ChangeGraphLayout> _changeGraphLayout;

        /// <summary>
        /// Receives the created, deleted and applied template messages sent by this saga.
        /// </summary>
        private readonly Contract.Notification.SignalR.INotification _notification;
        /// <summary>
        /// The only template this saga applies to started experiments; it is also the one template
        /// that the delete handler refuses to remove.
        /// </summary>
        private const string DefaultTemplateName = "V_I_Step";

        #pragma warning disable S107
        /// <summary>
        /// Stores the dependencies, registers the saga's position and projection settings with the
        /// base, and binds every handled event type to its HandleAsync overload.
        /// </summary>
        public ApplyGraphColumnTemplateSaga(
            ILogger<ApplyGraphColumnTemplateSaga> logger,
            IReadModelReader<Queries.GraphColumnTemplates.GraphColumnTemplate> reader,
            IReadModelWriter<Queries.GraphColumnTemplates.GraphColumnTemplate> writer,
            IReadModelReader<GraphColumnTemplateInfo> infoReader,
            IReadModelWriter<GraphColumnTemplateInfo> infoWriter,
            IReadModelReader<GraphColumnTemplateFieldList> fieldListReader,
            IReadModelWriter<GraphColumnTemplateFieldList> fieldListWriter,
            IReadModelReader<GraphColumnTemplateStartedExperimentInfo> startedExperimentInfoReader,
            IReadModelWriter<GraphColumnTemplateStartedExperimentInfo> startedExperimentInfoWriter,
            IHandleCommand<CreateAndLinkToGraphColumn> createGraphAndLinkToGraphColumnHandler,
            IHandleCommand<ApplyGraphSettings> applyGraphSettings,
            IHandleCommand<Aggregates.Graphs.Commands.AssignMeasurementToSeries> assignMeasurementToSeries,
            IHandleCommand<DeliverExpectedSeriesToCreate> deliverExpectedSeriesToCreate,
            IHandleCommand<ChangeGraphLayout> changeGraphLayout,
            Contract.Notification.SignalR.INotification notification,
            ICatchupSubscriptionHandler subscription, IAggregatePositionRepository<ApplyGraphColumnTemplateSaga> position,
            IMediator mediator, SagaSettings settings)
            : base(subscription, logger, mediator, settings)
        {
            // Only the logger is null-checked; every other dependency is stored as given.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _reader = reader;
            _writer = writer;
            _infoReader = infoReader;
            _infoWriter = infoWriter;
            _fieldListReader = fieldListReader;
            _fieldListWriter = fieldListWriter;
            _startedExperimentInfoReader = startedExperimentInfoReader;
            _startedExperimentInfoWriter = startedExperimentInfoWriter;
            _createGraphAndLinkToGraphColumnHandler = createGraphAndLinkToGraphColumnHandler;
            _applyGraphSettings = applyGraphSettings;
            _assignMeasurementToSeries = assignMeasurementToSeries;
            _deliverExpectedSeriesToCreate = deliverExpectedSeriesToCreate;
            _changeGraphLayout = changeGraphLayout;
            _notification = notification;

            // The four aggregate types listed here are the ones whose namespaces supply the events
            // registered below.
            Register<ApplyGraphColumnTemplateSaga>(
                position,
                new ProjectionSettings(new List<Type>
                        {
                            typeof(GraphColumnTemplateAggregate),
                            typeof(ExperimentDefinitionAggregate),
                            typeof(ExperimentExecutionChannelAggregate),
                            typeof(FieldListAggregate)
                        }, typeof(ApplyGraphColumnTemplateSaga)));

            // Overload resolution picks the private HandleAsync whose parameter type matches each
            // event type.
            subscription.RegisterEventHandler<GraphColumnTemplateCreated>(HandleAsync);
            subscription.RegisterEventHandler<GraphColumnTemplateDeleted>(HandleAsync);
            subscription.RegisterEventHandler<ExperimentStarted>(HandleAsync);
            subscription.RegisterEventHandler<ExperimentDeleted>(HandleAsync);
            subscription.RegisterEventHandler<MeasurementPrepared>(HandleAsync);
            subscription.RegisterEventHandler<FieldListCreated>(HandleAsync);
            subscription.RegisterEventHandler<FieldListDeleted>(HandleAsync);
            subscription.RegisterEventHandler<FieldListRenamed>(HandleAsync);
            subscription.RegisterEventHandler<FieldListTypeChanged>(HandleAsync);
            subscription.RegisterEventHandler<FieldCreated>(HandleAsync);
            subscription.RegisterEventHandler<FieldRenamed>(HandleAsync);
            subscription.RegisterEventHandler<FieldValueTypeChanged>(HandleAsync);
            subscription.RegisterEventHandler<FieldUnitChanged>(HandleAsync);
            subscription.RegisterEventHandler<FieldDeleted>(HandleAsync);
        }
        #pragma warning restore S107

        /// <summary>
        /// Starts tracking an experiment: it sends the expected series counts for the default
        /// template, then writes one record listing each distinct script and the template's
        /// field-list names still waiting for an id.
        /// </summary>
        private async Task HandleAsync(ExperimentStarted @event)
        {
            // Exact, case-sensitive match on the name; the create handler renames duplicates, so
            // at most one stored template carries this name.
            var template = _reader.Get().FirstOrDefault(x => x.Name == DefaultTemplateName);
            // Without the default template no record is written, so later events for this
            // experiment find nothing to look up.
            if (template == null)
            {
                _logger.LogError("ExperimentStarted, ExperimentId:{ExperimentId}, default template {Name} not found!", @event.AggregateId, DefaultTemplateName);
                return;
            }

            // Runs before the record is written; if the command fails, only a log entry results
            // and tracking still goes ahead.
            await DeliverGraphInfoForMeasurementPreparationAsync(@event, template)
                .ConfigureAwait(false);

            // One entry per distinct template field list name; FieldListId stays Guid.Empty until
            // a matching measurement arrives. Names are grouped lower-cased, so names that differ
            // only in case share one entry.
            var matchingFieldLists = template.GraphTemplates
                .GroupBy(x => x.FieldListName.ToLowerInvariant()).Select(x => new FieldListMatchingGraphTemplate
                {
                    FieldListName = x.Key.ToLowerInvariant(),
                    FieldListId = Guid.Empty
                }).ToList();

            // Diagnostic output only; lists the lower-cased names that later MeasurementPrepared
            // events must match.
            _logger.LogInformation("ExperimentStarted, ID:{ExperimentId}, the default template requires {Count} FieldList(s), for which the FieldListIds need to be resolved", @event.AggregateId, matchingFieldLists.Count);
            foreach (var item in matchingFieldLists)
            {
                _logger.LogInformation("            The FieldListId needs to be resolved for FieldList:{Name}", item.FieldListName);
            }

            //the packed script might be cloned more than once (multistart), therefore unique
            IEnumerable<Script> scriptDefinitions = @event.CellGroups.SelectMany(group => group.Cells)
                .SelectMany(cell => cell.Scripts).GroupBy(script => script.ScriptId)
                .Select(group => group.First());

            // Each script starts with the same list of field-list entries, so each script resolves
            // the names on its own later.
            var scriptInfos = scriptDefinitions.Select(s => new StartedScriptInfo
            {
                GraphColumnId = s.GraphColumnId,
                ScriptId = s.ScriptId,
                FieldListsMatchingGraphTemplate = matchingFieldLists,
            }).ToList();

            // The record is keyed by the experiment id with version 0; every later lookup finds it
            // by matching ResponseId to the experiment id.
            await _startedExperimentInfoWriter
                .UpsertAsync(new GraphColumnTemplateStartedExperimentInfo(@event.AggregateId, 0,
                    scriptInfos))
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Creates the graphs and series for the templates already filtered for one field list and
        /// always reports the outcome to clients. The work is skipped while RestoreRunning is set,
        /// but by then ValidateGraphTemplatesAsync has already marked the field list as applied.
        /// </summary>
        private async Task ApplyGraphTemplatesOnMeasurementPreparedAsync(ICommunicationObject @event, string templateName, List<Aggregates.GraphColumnTemplates.Events.GraphTemplate> graphTemplates, Guid graphColumnId, Guid scriptId, Guid experimentId, Guid composerId)
        {
            if (RestoreRunning)
            {
                return;
            }

            // These defaults are what gets reported if an exception escapes before a result is
            // returned: errors, column version -1 and no graph versions.
            var hasErrors = false;
            long graphColumnVersion = -1;
            Dictionary<Guid, long> graphVersionNumbers = new();

            // ReSharper disable once RedundantNameQualifier
            try
            {
                // ReSharper disable once RedundantNameQualifier
                _logger.LogInformation("MEASUREMENTPREPARED: APPLY GRAPH COLUMN TEMPLATE:{Name}", templateName);

                // A snapshot of the field-list copy that is used to look up the resolved field
                // list for every template in this run.
                var fieldLists = _fieldListReader.Get().ToList();
                var result = await AddNewGraphsToColumnAsync(@event, graphTemplates, graphColumnId, scriptId,
                        experimentId, fieldLists, composerId)
                    .ConfigureAwait(false);

                hasErrors = !result.Success;
                graphColumnVersion = result.ColumnVersion;
                graphVersionNumbers = result.GraphVersions;
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Execution of ApplyGraphTemplatesOnMeasurementPrepared failed");
                hasErrors = true;
            }
            finally
            {
                // In the finally block, so clients get a GraphColumnTemplateAppliedMessage on
                // success, on a reported failure and on an exception alike.
                await NotifyGraphColumnTemplateAppliedAsync(hasErrors, graphColumnId, graphColumnVersion, graphVersionNumbers)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Builds a map from each lower-cased field-list name in the template to the total number
        /// of series it needs. For example, templates using "IV" with 2 series, "iv" with 3 and
        /// "Temp" with 1 give {"iv": 5, "temp": 1}.
        /// </summary>
        private async Task DeliverGraphInfoForMeasurementPreparationAsync(ExperimentStarted @event, Queries.GraphColumnTemplates.GraphColumnTemplate template)
        {
            var numberOfSeriesGroupedByFieldListName = template
                .GraphTemplates.Select(x => x.FieldListName.ToLowerInvariant()).Distinct().ToList()
                .ToDictionary(name => name,
                    name => GetNumberOfSeriesToProcessInUsedFieldList(template.GraphTemplates,
                        name));

            // The command targets the template's aggregate (its ResponseId) rather than the
            // experiment, and it carries the experiment id separately.
            var command = @event.ToCommand<DeliverExpectedSeriesToCreate>(this);
            command.AggregateId = template.ResponseId;
            command.ExperimentId = @event.AggregateId;
            command.NumberOfSeriesToCreateInFieldLists = numberOfSeriesGroupedByFieldListName;
            command.IgnoreConcurrency = true;
            var result = await _deliverExpectedSeriesToCreate.HandleAsync(command).ConfigureAwait(false);
            // A failure is only logged; the caller goes on to write the started-experiment record.
            if (!result.IsSuccessful)
            {
                _logger.LogError(
                    "ExperimentStarted, ExperimentId:{ExperimentId}, Command {DeliverExpectedSeriesToCreate} failed, {@Results}",
                    @event.AggregateId, nameof(DeliverExpectedSeriesToCreate), result.ValidationResults);
            }
        }

        /// <summary>
        /// Adds up Series.Count over every template whose field-list name equals the given name,
        /// ignoring case both ways; the callers pass names that are already lower-cased.
        /// </summary>
        private int GetNumberOfSeriesToProcessInUsedFieldList(IEnumerable<Aggregates.GraphColumnTemplates.Events.GraphTemplate> graphTemplates,
            string filenameFromMeasurement)
        {
            return graphTemplates.Where(t => t.FieldListName.ToLowerInvariant() == filenameFromMeasurement.ToLowerInvariant())
                .Sum(series => series.Series.Count);
        }

        //Have to handle ExperimentDeleted explicitly because they can be deleted, but we can't revert what we have already done (for example CreateGraphAndLinkToGraphColumn)...
        private async Task HandleAsync(ExperimentDeleted @event)
        {
            // A null here means ExperimentStarted never wrote a record for this experiment, for
            // example when the default template was missing.
            var item = _startedExperimentInfoReader.Get()
                .SingleOrDefault(item => item.ResponseId == @event.AggregateId);
            if (item == null)
            {
                _logger.LogTrace("No ExperimentId found for deletion, this may be when the experiment never hasn't been started!");
                return;
            }
            // Only the tracking record is removed; graphs, series and assignments already made
            // through commands stay as they are.
            await _startedExperimentInfoWriter.DeleteAsync(item)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Handles one prepared measurement. It records the measurement, finds the script's graph
        /// column, and applies the default template's graphs only if this measurement's file name
        /// resolves a field-list entry that has not been applied yet.
        /// </summary>
        private async Task HandleAsync(MeasurementPrepared @event)
        {
            // Log-file measurements are not recorded at all, so they are never assigned to any
            // series.
            if (@event.IsLogfile)
            {
                _logger.LogTrace("MeasurementPrepared, ExperimentId:{ExperimentId}, MeasurementId:{MeasurementId}: Got log measurement, no need to create graphs!",
                    @event.ExperimentExecutionId, @event.MeasurementId);
                return;
            }

            // Recording comes first, so the measurement is matched at once against series that
            // earlier measurements of the same field list already created.
            await AddMeasurementToStartedScriptAsync(@event, @event.ExperimentExecutionId, @event.ScriptId, @event.AggregateId, @event.MeasurementId, @event.FieldListId)
                .ConfigureAwait(false);

            // Single requires exactly one record for the experiment, which means ExperimentStarted
            // must have been handled before this event.
            var experimentScriptInfo = _startedExperimentInfoReader.Get()
                .Single(item => item.ResponseId == @event.ExperimentExecutionId);

            var scriptInfo = experimentScriptInfo.StartedScriptsInfo.Single(item =>
                item.ScriptId == @event.ScriptId);

            // Single throws if the default template is missing, unlike the FirstOrDefault check in
            // the ExperimentStarted handler.
            var template = _reader.Get().Single(x => x.Name == DefaultTemplateName);

            // The measurement's FileName is used as the field-list name to match against the
            // template's lower-cased entries; the returned list is empty when nothing new applies.
            var templates = await ValidateGraphTemplatesAsync(template.GraphTemplates, @event.ScriptId, @event.FieldListId, @event.FileName, experimentScriptInfo)
                .ConfigureAwait(false);

            if (templates.Count > 0)
            {
                await ApplyGraphTemplatesOnMeasurementPreparedAsync(@event,
                        template.Name, templates, scriptInfo.GraphColumnId, @event.ScriptId, @event.ExperimentExecutionId, @event.ComposerId)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Stores a new template under a unique name. If the name is taken, a two-digit suffix
        /// counts up from the original name; for example, with "Foo" and "Foo_01" stored, the
        /// result is "Foo_02". After 99 the suffix becomes "Foo_100".
        /// </summary>
        private async Task HandleAsync(GraphColumnTemplateCreated @event)
        {
            var templateNames = _reader
                .Get()
                .Select(t => t.Name)
                .ToList();

            var isOk = false;
            var templateName = @event.Name;
            var newNameExtension = 0;
            while (!isOk)
            {
                if (templateNames.Any(name => name == templateName))
                {
                    // The suffix is always added to the event's original name, so the names go
                    // Foo_01, Foo_02 and never Foo_01_01.
                    templateName = $"{@event.Name}_{++newNameExtension:D2}";
                    continue;
                }

                isOk = true;
            }

            // The read models keep the possibly renamed name, while the event and its aggregate
            // keep the original.
            var template = new Queries.GraphColumnTemplates.GraphColumnTemplate(
                @event.AggregateId, @event.VersionNumber,
                templateName, @event.GraphTemplates);

            // Both writes share one try block. If the info write fails, the template entry stays
            // without its info entry, and in either case no created message is sent.
            try
            {
                await _writer.UpsertAsync(template)
                    .ConfigureAwait(false);
                await _infoWriter.UpsertAsync(
                    new GraphColumnTemplateInfo(@event.AggregateId, @event.VersionNumber, templateName)).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error inserting new template Id:{Id} Name:{Name} graphs:{Count}",
                    template.ResponseId, templateName, template.GraphTemplates?.Count);
                return;
            }

            await _notification.NotifyAsync(new GraphColumnTemplateCreatedMessage
            {
                TemplateId = @event.AggregateId,
                Name = templateName,
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Single throws if the template is not in the read model. For the default template the
        /// handler returns before deleting anything and sends no message.
        /// </summary>
        private async Task HandleAsync(GraphColumnTemplateDeleted @event)
        {
            var item = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
            if (item.Name == DefaultTemplateName)
            {
                _logger.LogWarning("GraphColumnTemplateDeleted: The default template cannot be deleted!");
                return;
            }

            await _writer.DeleteAsync(item)
                .ConfigureAwait(false);

            var info = _infoReader.Get()
                .Single(item => item.ResponseId == @event.AggregateId);

            // The info entry is looked up with Single as well, so it must exist alongside the
            // template entry.
            await _infoWriter.DeleteAsync(info).ConfigureAwait(false);
            await _notification.NotifyAsync(new GraphColumnTemplateDeletedMessage
            {
                TemplateId = @event.AggregateId
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// The field-list handlers below keep the saga's own copy in step with FieldListAggregate.
        /// Each finds the list with Single, changes it in place, stamps the event's version and
        /// upserts it.
        /// </summary>
        private Task HandleAsync(FieldListTypeChanged @event)
        {
            var fieldList = _fieldListReader.Get().Single(item => item.ResponseId ==
                        @event.AggregateId);

            fieldList.FieldListType = @event.FieldListType;
            fieldList.VersionNumber = @event.VersionNumber;
            return _fieldListWriter.UpsertAsync(fieldList);
        }

        /// <summary>
        /// Copies the new list with its fields; ToFieldTypeEnum throws for a field type it does not
        /// map, and then nothing is written.
        /// </summary>
        private Task HandleAsync(FieldListCreated @event)
        {
            var fieldList = new GraphColumnTemplateFieldList(@event.AggregateId, @event.VersionNumber, @event.Name,
                @event.FieldListType);

            foreach (var f in @event.Fields)
            {
                fieldList.Fields.Add(new GraphColumnTemplateField(f.FieldId, f.Name, f.Unit, ToFieldTypeEnum(f.FieldType)));
                fieldList.VersionNumber = @event.VersionNumber;
            }

            return _fieldListWriter.UpsertAsync(fieldList);
        }

        private Task HandleAsync(FieldListRenamed @event)
        {
            var fieldList = _fieldListReader.Get().Single(item => item.ResponseId ==
                        @event.AggregateId);

            fieldList.Name = @event.Name;
            fieldList.VersionNumber = @event.VersionNumber;
            return _fieldListWriter.UpsertAsync(fieldList);
        }

        private Task HandleAsync(FieldListDeleted @event)
        {
            var fieldList = _fieldListReader.Get().Single(item => item.ResponseId ==
                        @event.AggregateId);

            return _fieldListWriter.DeleteAsync(fieldList);
        }

        /// <summary>
        /// The field is added without checking its FieldId; the handlers that change fields later
        /// use Single, so they expect exactly one field per id.
        /// </summary>
        private Task HandleAsync(FieldCreated @event)
        {
            var fieldList = _fieldListReader.Get().Single(item => item.ResponseId ==
                        @event.AggregateId);

            fieldList.Fields.Add(new GraphColumnTemplateField(@event.FieldId, @event.Name, @event.Unit, ToFieldTypeEnum(@event.FieldType)));
            fieldList.VersionNumber = @event.VersionNumber;

            return _fieldListWriter.UpsertAsync(fieldList);
        }

        /// <summary>
        /// The field handlers from here on throw if the list or the field id is missing, and then
        /// nothing is written.
        /// </summary>
        private Task HandleAsync(FieldDeleted @event)
        {
            var fieldList = _fieldListReader.Get().Single(item => item.ResponseId ==
                        @event.AggregateId);

            var field = fieldList.Fields.Single(item => item.FieldId == @event.FieldId);
            fieldList.Fields.Remove(field);
            fieldList.VersionNumber = @event.VersionNumber;

            return _fieldListWriter.UpsertAsync(fieldList);
        }

        private Task HandleAsync(FieldUnitChanged @event)
        {
            var fieldList = _fieldListReader.Get().Single(item => item.ResponseId ==
                        @event.AggregateId);

            var field = fieldList.Fields.Single(item => item.FieldId == @event.FieldId);
            field.Unit = @event.Unit;

            fieldList.VersionNumber = @event.VersionNumber;
            return _fieldListWriter.UpsertAsync(fieldList);
        }

        private Task HandleAsync(FieldRenamed @event)
        {
            var fieldList = _fieldListReader.Get().Single(item => item.ResponseId ==
                        @event.AggregateId);

            var field = fieldList.Fields.Single(item => item.FieldId == @event.FieldId);
            field.Name = @event.Name;

            fieldList.VersionNumber = @event.VersionNumber;
            return _fieldListWriter.UpsertAsync(fieldList);
        }

        private Task HandleAsync(FieldValueTypeChanged @event)
        {
            var fieldList = _fieldListReader.Get().Single(item => item.ResponseId ==
                        @event.AggregateId);

            var field = fieldList.Fields.Single(item => item.FieldId == @event.FieldId);
            field.FieldType = ToFieldTypeEnum(@event.Type);

            fieldList.VersionNumber = @event.VersionNumber;
            return _fieldListWriter.UpsertAsync(fieldList);
        }

        /// <summary>
        /// Sends the result to clients: the error flag, the column's last version (-1 if no graph
        /// was created) and the version of each graph whose layout was applied.
        /// </summary>
        private Task NotifyGraphColumnTemplateAppliedAsync(bool hasErrors, Guid graphColumnId, long graphColumnVersion,
            Dictionary<Guid, long> graphVersionNumbers)
        {
            return _notification.NotifyAsync(new GraphColumnTemplateAppliedMessage
            {
                HasErrors = hasErrors,
                GraphColumnId = graphColumnId,
                ColumnVersionNumber = graphColumnVersion,
                GraphVersionNumbers = graphVersionNumbers
            });
        }

        /// <summary>
        /// Works in two passes over the same template list. The first pass creates every graph and
        /// links it to the column. The second pass adds series and applies the layout to each
        /// graph, pairing the templates with the new graph ids in order. Either pass stops at the
        /// first failure and keeps whatever was already created.
        /// </summary>
        private async Task<ApplyGraphColumnTemplateResult> AddNewGraphsToColumnAsync(ICommunicationObject @event,
            List<Aggregates.GraphColumnTemplates.Events.GraphTemplate> graphTemplates, Guid columnId, Guid scriptId,
            Guid experimentId, IList<GraphColumnTemplateFieldList> fieldLists, Guid composerId)
        {
            // Stays -1 if graphTemplates is empty, because only a successful creation sets it.
            long columnVersion = -1;
            var graphVersions = new Dictionary<Guid, long>();
            var newGraphIds = new List<Guid>();

            foreach (var graphTemplate in graphTemplates)
            {
                // The id is chosen here, so the second pass can address the graph without reading
                // it back.
                var graphId = Guid.NewGuid();
                newGraphIds.Add(graphId);

                var command = @event.ToCommand<CreateAndLinkToGraphColumn>(this);
                command.AggregateId = columnId;
                command.ExperimentId = experimentId;
                command.GraphId = graphId;
                command.Name = graphTemplate.Name;
                command.IsValidated = true;
                command.ScriptId = scriptId;
                command.LayoutSettings = new Contract.Notification.Graph.GraphLayoutSettings
                {
                    IsExpanded = graphTemplate.LayoutSettings.IsExpanded,
                    SelectedYAxisUnit = graphTemplate.LayoutSettings.SelectedYAxisUnit,
                    SelectedXAxisUnit = graphTemplate.LayoutSettings.SelectedXAxisUnit,
                    SeriesVisibleList = graphTemplate.LayoutSettings.SeriesVisibleList,
                    DiagramOptions = new Contract.Notification.Graph.DiagramOptions
                    {
                        IsOneToOne = graphTemplate.LayoutSettings.DiagramOptions.IsOneToOne,
                        IsXLog = graphTemplate.LayoutSettings.DiagramOptions.IsXLog,
                        IsYLog = graphTemplate.LayoutSettings.DiagramOptions.IsYLog,
                        IsXInverted = graphTemplate.LayoutSettings.DiagramOptions.IsXInverted,
                        IsYInverted = graphTemplate.LayoutSettings.DiagramOptions.IsYInverted,
                        ShowXZero = graphTemplate.LayoutSettings.DiagramOptions.ShowXZero,
                        ShowYZero = graphTemplate.LayoutSettings.DiagramOptions.ShowYZero
                    }
                };
                // IgnoreConcurrency is set on every command this saga sends, so the version checks
                // of the target aggregates are skipped.
                command.CanOpenSettingsWhenAdded = false;
                command.IgnoreConcurrency = true;
                var result = await _createGraphAndLinkToGraphColumnHandler.HandleAsync(command)
                    .ConfigureAwait(false);

                // Graphs created earlier in this pass stay linked; the reported graph versions are
                // empty because the second pass has not run yet.
                if (!result.IsSuccessful)
                {
                    _logger.LogError("Adding graphs by template: Could not add new graph in column {Id}, {@Results}!", columnId, result.ValidationResults);
                    return new ApplyGraphColumnTemplateResult
                    {
                        Success = false,
                        ColumnVersion = result.VersionNumber,
                        GraphVersions = graphVersions
                    };
                }

                _logger.LogInformation("Added graph:{GraphName}, graph column version:{Version}", graphTemplate.Name, result.VersionNumber);
                columnVersion = result.VersionNumber;
            }

            // Read again because ValidateGraphTemplatesAsync has just stored the resolved
            // FieldListId in this record.
            var experimentScriptInfo = _startedExperimentInfoReader.Get()
                .Single(item => item.ResponseId == experimentId);

            var scriptInfo = experimentScriptInfo.StartedScriptsInfo.Single(item => item.ScriptId == scriptId);

            foreach (var graphTemplate in graphTemplates)
            {
                // All templates passed in share the field-list name that was just resolved, so the
                // entry exists and has its real id.
                var fieldListIdForCurrentName = scriptInfo.FieldListsMatchingGraphTemplate.Single(x => x.FieldListName == graphTemplate.FieldListName.ToLowerInvariant()).FieldListId;

                // Single throws if the resolved id is missing from the snapshot taken at the start
                // of this run.
                GraphColumnTemplateFieldList matchingFieldList = fieldLists
                    .Single(fl => fl.ResponseId == fieldListIdForCurrentName);

                // Taking from the front follows the creation order: the first template gets the
                // first id, the second the second, and so on.
                var graphId = newGraphIds.First();
                newGraphIds.Remove(graphId);

                var success = await AddSeriesToGraphsAsync(
                        @event, graphTemplate, graphId, matchingFieldList,
                        experimentId, scriptId, composerId)
                    .ConfigureAwait(false);

                if (!success)
                {
                    _logger.LogError("Template series could not be added to graph:{Name}", graphTemplate.Name);
                    return new ApplyGraphColumnTemplateResult
                    {
                        Success = false,
                        ColumnVersion = columnVersion,
                        GraphVersions = graphVersions
                    };
                }

                // The version of the layout command is stored even if that command failed, because
                // ApplyLayoutSettingsAsync returns it in both cases.
                var graphVersion = await ApplyLayoutSettingsAsync(@event, graphTemplate.LayoutSettings, graphId, experimentId)
                    .ConfigureAwait(false);

                graphVersions.Add(graphId, graphVersion);
            }

            return new ApplyGraphColumnTemplateResult
            {
                Success = true,
                ColumnVersion = columnVersion,
                GraphVersions = graphVersions
            };
        }



        /// <summary>
        /// Decides which templates a measurement triggers and records that decision. It returns an
        /// empty list in four cases: the script has no entries, no entry matches the lower-cased
        /// name, the entry is already applied, or the field-list id is unknown to the saga.
        /// Otherwise it stores the id and the applied flag before returning the matching templates.
        /// </summary>
        private async Task<List<Aggregates.GraphColumnTemplates.Events.GraphTemplate>> ValidateGraphTemplatesAsync(List<Aggregates.GraphColumnTemplates.Events.GraphTemplate> graphTemplates, Guid scriptId,
            Guid fieldListId, string fieldListName, GraphColumnTemplateStartedExperimentInfo startedExperimentInfo)
        {
            var result = new List<Aggregates.GraphColumnTemplates.Events.GraphTemplate>();
            var scriptInfo = startedExperimentInfo.StartedScriptsInfo.Single(item =>
                item.ScriptId == scriptId);

            // Empty only when the default template had no graph templates at ExperimentStarted.
            if (scriptInfo.FieldListsMatchingGraphTemplate.Count == 0)
            {
                _logger.LogError("No Fieldlist items provided so far!");
                return result;
            }

            // Entries are stored lower-cased, so a measurement with FileName "IV" matches the
            // entry "iv".
            FieldListMatchingGraphTemplate fieldListToApplyGraphTemplates = scriptInfo
                .FieldListsMatchingGraphTemplate.SingleOrDefault(item => item.FieldListName ==
                              fieldListName.ToLowerInvariant());

            if (fieldListToApplyGraphTemplates == null)
            {
                _logger.LogInformation("Ok, no GraphTemplate to apply for current fieldlist {FlName} delivered by {MeasurementPrepared} event",
                    fieldListName, nameof(MeasurementPrepared));
                return result;
            }

            // This makes graphs be built once per field-list name per script; later measurements
            // of that list only get assigned to the series already created.
            if (fieldListToApplyGraphTemplates.GraphTemplateApplied)
            {
                _logger.LogInformation("Already applied GraphTemplate for fieldlist {FlName}", fieldListName);
                return result;
            }

            var fieldList = _fieldListReader.Get()
                .SingleOrDefault(f => f.ResponseId == fieldListId);
            // The flag stays unset here, so a later measurement with the same name and a known id
            // can still apply the templates.
            if (fieldList == null)
            {
                _logger.LogError("The current fieldlist:{FlName}, id:{FlId} delivered by {MeasurementPrepared} could not be found in the fieldlist collection!",
                    fieldListName, fieldListId, nameof(MeasurementPrepared));
                return result;
            }

            // The entry is marked applied and saved before any graph command runs, so a failure
            // later in the run does not clear the flag.
            fieldListToApplyGraphTemplates.FieldListId = fieldListId;
            fieldListToApplyGraphTemplates.GraphTemplateApplied = true;
            await _startedExperimentInfoWriter.UpsertAsync(startedExperimentInfo)
                .ConfigureAwait(false);

            // Lower-cases each template's name to compare it with the stored entry name.
            return graphTemplates.Where(t =>
                    t.FieldListName.ToLowerInvariant() == fieldListToApplyGraphTemplates.FieldListName)
                .ToList();
        }

        /// <summary>
        /// Creates one series per series template on the given graph, in order, and records each
        /// one as a series definition of the script. Recording a definition at once assigns the
        /// script's matching measurements to it. The method returns false at the first series that
        /// cannot be created, and the earlier ones stay in place.
        /// </summary>
        private async Task<bool> AddSeriesToGraphsAsync(ICommunicationObject @event, Aggregates.GraphColumnTemplates.Events.GraphTemplate template, Guid graphId,
            GraphColumnTemplateFieldList fieldList, Guid experimentId, Guid scriptId, Guid composerId)
        {
            _logger.LogInformation("GraphTemplate {Name}, using matching fieldlist {FieldListName}, Id:{Id}",
                template.Name, fieldList.Name, fieldList.ResponseId);

            foreach (var seriesTemplate in template.Series)
            {
                // An attribute is kept only if a field matches its name, unit and type; others are
                // dropped. For example, with attributes A (V, Decimal) and B (s, Integer) and a
                // list holding only A as V Decimal, one AttributeField results.
                var attributeFields = seriesTemplate.YAxisAttributeTemplates.Select(attr =>
                        fieldList.Fields.FirstOrDefault(f =>
                            f.Name == attr.Name && f.Unit == attr.Unit && f.FieldType == attr.FieldType))
                    .Where(matchingField => matchingField != null).Select(matchingField =>
                        new AttributeField(matchingField.FieldId, matchingField.Name, matchingField.Unit,
                            matchingField.FieldType)).ToList();

                var seriesId = await CreateSeriesAsync(@event, fieldList, graphId, experimentId,
                        seriesTemplate.YAxis.Name,
                        seriesTemplate.XAxis.Name, attributeFields, composerId)
                    .ConfigureAwait(false);

                // Guid.Empty from CreateSeriesAsync stands for either a missing axis field or a
                // rejected command.
                if (seriesId == Guid.Empty)
                {
                    _logger.LogError("Could not create series for graph template:{Name}", template.Name);
                    return false;
                }

                // The series is recorded under the resolved field-list id, which is the same id
                // measurements of that list carry, and CheckAssignMeasurementToSeriesAsync pairs
                // them by that id.
                await AddSeriesDefinitionToStartedScriptAsync(@event, experimentId, scriptId, seriesId, seriesTemplate.Name, graphId, fieldList.ResponseId)
                    .ConfigureAwait(false);
            }

            return true;
        }

        /// <summary>
        /// Sends ApplyGraphSettings with one new series whose x and y axes come from the field
        /// list, and returns the new series id or Guid.Empty. The axes are matched by name only,
        /// taking the first match, unlike the attributes, which also match unit and type.
        /// </summary>
        private async Task<Guid> CreateSeriesAsync(ICommunicationObject @event, GraphColumnTemplateFieldList fieldList, Guid graphId, Guid experimentId,
            string yFieldName, string xFieldName, List<AttributeField> attributeFields, Guid composerId)
        {
            var seriesId = Guid.NewGuid();

            GraphColumnTemplateField? yField = fieldList.Fields.FirstOrDefault(field => field.Name == yFieldName);
            GraphColumnTemplateField? xField = fieldList.Fields.FirstOrDefault(field => field.Name == xFieldName);

            // If either axis field is missing, no command is sent.
            if (xField == null || yField == null)
            {
                return Guid.Empty;
            }

            _logger.LogInformation("GraphTemplate: now Create Series for {YField}, {XField}", yField.Name, xField.Name);

            var command = @event.ToCommand<ApplyGraphSettings>(this);
            command.AggregateId = graphId;
            command.ExperimentId = experimentId;
            command.ComposerId = composerId;
            command.IgnoreConcurrency = true;
            // MeasurementId stays empty because measurements are attached later through
            // AssignMeasurementToSeries; the series takes the y field's name.
            var seriesHeader = new SeriesHeader
            {
                FieldListId = fieldList.ResponseId,
                FieldListName = fieldList.Name,
                MeasurementId = Guid.Empty,
                SeriesId = seriesId,
                AttributeFields = attributeFields,
                Name = yField.Name,
                XAxis = new AxisHeader
                {
                    Name = xField.Name,
                    Unit = xField.Unit, 
                    FieldId = xField.FieldId
                },
                YAxis = new AxisHeader
                {
                    Name = yField.Name,
                    Unit = yField.Unit,
                    FieldId = yField.FieldId
                }
            };
            command.SeriesToCreate.Add(seriesHeader);

            var result = await _applyGraphSettings.HandleAsync(command)
                .ConfigureAwait(false);

            if (!result.IsSuccessful)
            {
                _logger.LogError("Could not create Series for GraphTemplate, {@Results}", result.ValidationResults);
                return Guid.Empty;
            }

            return seriesId;
        }

        /// <summary>
        /// Applies the template's layout to the graph and returns the graph version from the result
        /// whether or not the command succeeded; a failure is only logged.
        /// </summary>
        private async Task<long> ApplyLayoutSettingsAsync(ICommunicationObject @event, Aggregates.GraphColumnTemplates.Events.GraphLayoutSettings layoutSettings, Guid graphId, Guid experimentId)
        {
            var command = @event.ToCommand<ChangeGraphLayout>(this);
            command.AggregateId = graphId;
            command.ExperimentId = experimentId;
            command.LayoutSettings = new Contract.Notification.Graph.GraphLayoutSettings
            {
                IsExpanded = layoutSettings.IsExpanded,
                SelectedYAxisUnit = layoutSettings.SelectedYAxisUnit,
                SelectedXAxisUnit = layoutSettings.SelectedXAxisUnit,
                SeriesVisibleList = layoutSettings.SeriesVisibleList,
                DiagramOptions = new Contract.Notification.Graph.DiagramOptions
                {
                    IsOneToOne = layoutSettings.DiagramOptions.IsOneToOne,
                    IsXLog = layoutSettings.DiagramOptions.IsXLog,
                    IsYLog = layoutSettings.DiagramOptions.IsYLog,
                    IsXInverted = layoutSettings.DiagramOptions.IsXInverted,
                    IsYInverted = layoutSettings.DiagramOptions.IsYInverted,
                    ShowXZero = layoutSettings.DiagramOptions.ShowXZero,
                    ShowYZero = layoutSettings.DiagramOptions.ShowYZero
                }
            };
            command.IgnoreConcurrency = true;
            var result = await _changeGraphLayout.HandleAsync(command)
                .ConfigureAwait(false);

            if (!result.IsSuccessful)
            {
                _logger.LogError("Could not set graph layout for GraphTemplate, {@Results}", result.ValidationResults);
            }
            
            return result.VersionNumber;
        }

        /// <summary>
        /// Converts the event's field type to the enum used in the saga's field-list copy. Any
        /// value other than the four listed throws ArgumentOutOfRangeException, which passes out of
        /// the field-list handlers that call it.
        /// </summary>
        private static Contract.Contexts.ExperimentContext.Aggregate.FieldList.FieldTypeEnum ToFieldTypeEnum(FieldType fieldType)
        {
            return fieldType switch
            {
                FieldType.Text => FieldTypeEnum.Text,
                FieldType.Decimal => FieldTypeEnum.Decimal,
                FieldType.Integer => FieldTypeEnum.Integer,
                FieldType.Timespan => FieldTypeEnum.Timespan,
                _ => throw new ArgumentOutOfRangeException(nameof(fieldType), fieldType, null)
            };
        }

        /// <summary>
        /// Appends a series definition to the script's record, saves it, then assigns to it any
        /// recorded measurements of the same field list. The record is read again on each call, so
        /// changes saved by earlier calls are included.
        /// </summary>
        private async Task AddSeriesDefinitionToStartedScriptAsync(ICommunicationObject @event, Guid experimentId, Guid scriptId, Guid seriesId,
            string name, Guid graphId, Guid fieldListId)
        {
            var experimentScriptInfo = _startedExperimentInfoReader.Get()
                .Single(item => item.ResponseId == experimentId);

            var scriptInfo = experimentScriptInfo.StartedScriptsInfo.Single(item =>
                item.ScriptId == scriptId);

            scriptInfo.SeriesDefinitionsInStartedScript.Add(new SeriesDefinitionInStartedScript
            {
                GraphId = graphId,
                SeriesId = seriesId,
                Name = name,
                FieldListId = fieldListId,
            });

            await _startedExperimentInfoWriter.UpsertAsync(experimentScriptInfo)
                .ConfigureAwait(false);

            await CheckAssignMeasurementToSeriesAsync(@event, experimentId, experimentScriptInfo, scriptInfo)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Appends the measurement to the script's record, saves it, then assigns it to any series
        /// definitions that already exist for its field list. Single requires both the experiment
        /// record and the script entry.
        /// </summary>
        private async Task AddMeasurementToStartedScriptAsync(ICommunicationObject @event,
            Guid experimentId, Guid scriptId, Guid experimentCellId, Guid measurementId, Guid fieldListId)
        {
            var experimentScriptInfo = _startedExperimentInfoReader.Get()
                .Single(item => item.ResponseId == experimentId);

            var scriptInfo = experimentScriptInfo.StartedScriptsInfo.Single(item =>
                item.ScriptId == scriptId);

            scriptInfo.MeasurementsInStartedScript.Add(new MeasurementInStartedScript
            {
                ExperimentCellId = experimentCellId,
                MeasurementId = measurementId,
                FieldListId = fieldListId
            });

            await _startedExperimentInfoWriter.UpsertAsync(experimentScriptInfo)
                .ConfigureAwait(false);

            await CheckAssignMeasurementToSeriesAsync(@event, experimentId,
                    experimentScriptInfo,
                    scriptInfo)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Pairs every recorded measurement of the script with every series definition of the same
        /// field list that it has not been assigned to yet, sending one AssignMeasurementToSeries
        /// command per new pair. For example, a measurement with AssignedSeries {S1}, checked
        /// against S1 and S2 of its list, sends a command for S2 only.
        /// </summary>
        private async Task CheckAssignMeasurementToSeriesAsync(ICommunicationObject @event,
            Guid experimentId, GraphColumnTemplateStartedExperimentInfo experimentScriptInfo, StartedScriptInfo scriptInfo)
        {
            foreach (var measurement in scriptInfo.MeasurementsInStartedScript)
            {
                var filteredSeriesDefinitions = scriptInfo.SeriesDefinitionsInStartedScript.Where(s =>
                    s.FieldListId == measurement.FieldListId).ToList();

                _logger.LogTrace("Iterating measurements: Got {Count} SeriesDefinitions for FieldList:{Id}, current MeasurementIs:{MId}", filteredSeriesDefinitions.Count, measurement.FieldListId, measurement.MeasurementId);

                //check if the measurement has already been assigned to all seriesDefinitions
                var newSeriesDefinitions = filteredSeriesDefinitions
                    .Where(seriesDef => measurement.AssignedSeries.All(seriesId => seriesId != seriesDef.SeriesId));

                var addedSeriesDef = false;
                foreach (var sd in newSeriesDefinitions)
                {
                    // The series id is added before the command is sent, so a rejected assignment
                    // is still counted as done and is not tried again.
                    measurement.AssignedSeries.Add(sd.SeriesId);

                    _logger.LogTrace("         >>>>> Sending AssignMeasurementToSeries for {SeriesName}, {SId}-{MId}",
                        sd.Name,
                        sd.SeriesId, measurement.MeasurementId);

                    var command = @event.ToCommand<Aggregates.Graphs.Commands.AssignMeasurementToSeries>(this);
                    command.AggregateId = sd.GraphId;
                    command.ExperimentId = experimentId;
                    command.MeasurementId = measurement.MeasurementId;
                    command.ScriptId = scriptInfo.ScriptId;
                    command.ExperimentCellId = measurement.ExperimentCellId;
                    command.SeriesId = sd.SeriesId;
                    command.IgnoreConcurrency = true;
                    var result = await _assignMeasurementToSeries.HandleAsync(command)
                        .ConfigureAwait(false);

                    if (!result.IsSuccessful)
                    {
                        _logger.LogError("Error returned from AssignMeasurementToSeries, {@Results}", result.ValidationResults);
                    }

                    addedSeriesDef = true;
                }

                // Saves the caller's record object, which holds the changed script entry, and only
                // when this measurement gained at least one assignment.
                if (addedSeriesDef)
                {
                    await _startedExperimentInfoWriter.UpsertAsync(experimentScriptInfo)
                        .ConfigureAwait(false);
                }
            }
        }

    }
}
