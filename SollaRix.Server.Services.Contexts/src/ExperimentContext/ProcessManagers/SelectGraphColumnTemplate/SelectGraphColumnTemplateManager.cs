/*
 * Replaces every graph in a graph column with graphs built from a stored column template, then
 * broadcasts one message describing the outcome. HandleAsync finds the template in a read model
 * and removes each graph listed in the command's column info. It then creates and links one graph
 * per graph template. Each new graph gets series from a field list that matches the template and
 * feeds a started measurement, followed by the template's layout. Each stage stops at its first
 * failing sub-command, and the version numbers the sub-commands return are collected for the
 * notification.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellGrids;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Notification.Graph;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.Graph;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands.ApplySettings;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.LinkGraphToGraphColumn;
using SollaRix.Server.Services.Contexts.ExperimentContext.Queries.GraphColumnTemplates;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.GraphColumnTemplates;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.RemoveGraphFromGraphColumnSaga;
using Microsoft.Extensions.Logging;
using PlotType = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.PlotType;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.SelectGraphColumnTemplate
{
    /// <summary>
    /// HandleAsync is the only public member; the rest are private helpers. Every command this
    /// class issues is sent with IgnoreConcurrency set to true.
    /// </summary>
    public class SelectGraphColumnTemplateManager : IHandleCommand<SelectGraphColumnTemplate>
    {
        /// <summary>
        /// The four handlers are called in a fixed order: removal for each old graph, creation for
        /// each template graph, then the series settings and the layout change for each new graph.
        /// </summary>
        private readonly IHandleCommand<RemoveGraphFromGraphColumn> _removeGraphFromGraphColumnHandler;
        private readonly IHandleCommand<CreateAndLinkToGraphColumn> _createGraphAndLinkToGraphColumnHandler;
        private readonly IHandleCommand<ApplyGraphSettings> _applyGraphsSettings;
        private readonly IHandleCommand<ChangeGraphLayout> _changeGraphLayout;
        private readonly INotification _notification;
        /// <summary>
        /// Templates are looked up by ResponseId against the command's AggregateId. Field lists are
        /// read once per handled command.
        /// </summary>
        private readonly IReadModelReader<GraphColumnTemplate> _reader;
        private readonly IReadModelReader<GraphColumnTemplateFieldList> _fieldListReader;
        private readonly ILogger _logger;

        public SelectGraphColumnTemplateManager(
            IHandleCommand<RemoveGraphFromGraphColumn> removeGraphFromGraphColumnHandler,
            IHandleCommand<CreateAndLinkToGraphColumn> createGraphAndLinkToGraphColumnHandler,
            IHandleCommand<ApplyGraphSettings> applyGraphSettings,
            IHandleCommand<Aggregates.GraphColums.Commands.ChangeGraphLayout> changeGraphLayout,
            INotification notification,
            IReadModelReader<GraphColumnTemplate> reader,
            IReadModelReader<GraphColumnTemplateFieldList> fieldListReader,
            ILogger<SelectGraphColumnTemplateManager> logger)
        {
            _removeGraphFromGraphColumnHandler = removeGraphFromGraphColumnHandler;
            _createGraphAndLinkToGraphColumnHandler = createGraphAndLinkToGraphColumnHandler;
            _applyGraphsSettings = applyGraphSettings;
            _changeGraphLayout = changeGraphLayout;
            _notification = notification;
            _reader = reader;
            _fieldListReader = fieldListReader;
            _logger = logger;
        }

        /// <summary>
        /// A command that already carries an error-severity validation result returns a failed
        /// result before the try block, so no notification is sent. Once the try block is entered,
        /// a notification is always sent from finally, and the returned result mirrors hasErrors.
        /// </summary>
        public async Task<CommandResult> HandleAsync(SelectGraphColumnTemplate command)
        {
            if (command.ValidationResult.Any(item => item.Severity == ValidationErrorEnumeration.Error))
            {
                return command.ToUnsuccessfulCommandResult(_logger);
            }

            // hasErrors gates each later stage. graphColumnVersion stays -1 when no stage reports
            // a version, for example when the template is not found.
            var hasErrors = false;
            var graphColumnVersion = -1L;
            var graphVersionNumbers = new Dictionary<Guid, long>();

            try
            {
                // SingleOrDefault throws if two templates share the ResponseId; the catch below
                // turns that into hasErrors = true.
                var template = _reader.Get().SingleOrDefault(item => item.ResponseId == command.AggregateId);
                if (template == null)
                {
                    _logger.LogError("Template Id {Id} not found!", command.AggregateId);
                    hasErrors = true;
                }

                if (!hasErrors)
                {
                    _logger.LogInformation("SELECT NEW GRAPH COLUMN TEMPLATE:{Name} {Id}", template?.Name, command.AggregateId);
                    // Old graphs are removed before new ones are added. If a removal fails, the
                    // template is not applied and the version from the last successful removal is
                    // reported.
                    var cleanUp = await CleanUpGraphColumnAsync(command.GraphColumnInfo, command.ExperimentId).ConfigureAwait(false);
                    hasErrors = !cleanUp.Success;
                    graphColumnVersion = cleanUp.Version;
                }

                if (!hasErrors)
                {
                    // Materialised once so every graph template in this command is matched against
                    // the same field-list snapshot.
                    var fieldLists = _fieldListReader.Get().ToList();
                    var startedMeasurements = command.StartedMeasurements;
                    var applyTemplate =
                        await AddNewGraphsToColumnAsync(
                            command,
                            template,
                            command.GraphColumnInfo.GraphColumnId,
                            command.ScriptId,
                            startedMeasurements,
                            command.ExperimentId,
                            command.ComposerId,
                            fieldLists).ConfigureAwait(false);
                    hasErrors = !applyTemplate.Success;
                    // Replaces the cleanup version with the column version reported by the
                    // creation stage.
                    graphColumnVersion = applyTemplate.ColumnVersion;
                    graphVersionNumbers = applyTemplate.GraphVersions;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the readers, the handlers or the helpers land here.
                // graphColumnVersion keeps any value set before the throw, while
                // graphVersionNumbers stays empty unless AddNewGraphsToColumnAsync returned.
                _logger.LogError(ex, "Execution of GraphColumnTemplateSelected failed");
                hasErrors = true;
            }
            finally
            {
                // Runs after success, after a failed stage and after a caught exception, so each
                // command that passed validation produces one GraphColumnTemplateAppliedMessage.
                await NotifyGraphColumnTemplateAppliedAsync(hasErrors, command.GraphColumnInfo.GraphColumnId, graphColumnVersion, graphVersionNumbers).ConfigureAwait(false);
            }

            return new CommandResult {IsSuccessful = !hasErrors};
        }

        /// <summary>
        /// On errors, ColumnVersionNumber is whatever the stopping stage reported, or -1 if no
        /// stage set it. GraphVersionNumbers holds only the graphs that completed both series and
        /// layout.
        /// </summary>
        private Task NotifyGraphColumnTemplateAppliedAsync(bool hasErrors, Guid graphColumnId, long columnVersionNumber, Dictionary<Guid, long> graphVersionNumbers)
        {
            return _notification.NotifyAsync(new GraphColumnTemplateAppliedMessage
            {
                HasErrors = hasErrors,
                GraphColumnId = graphColumnId,
                ColumnVersionNumber = columnVersionNumber,
                GraphVersionNumbers = graphVersionNumbers
            });
        }

        /// <summary>
        /// Removes the column's graphs one at a time in GraphInfo order and returns the column
        /// version from the last successful removal. Example: with three graphs where the second
        /// removal fails, it returns (false, version after the first removal). With no graphs it
        /// returns (true, -1).
        /// </summary>
        private async Task<(bool Success, long Version)> CleanUpGraphColumnAsync(GraphColumnInfo columnInfo, Guid experimentId)
        {
            var lastColumnVersion = -1L;
            foreach (var graph in columnInfo.GraphInfo)
            {
                var result = await _removeGraphFromGraphColumnHandler.HandleAsync(
                    new RemoveGraphFromGraphColumn
                    {
                        AggregateId = columnInfo.GraphColumnId,
                        ExperimentId = experimentId,
                        GraphId = graph.GraphId,
                        IsValidated = true,
                        IgnoreConcurrency = true
                    }).ConfigureAwait(false);
                if (!result.IsSuccessful)
                {
                    _logger.LogError("GraphColumn: Could not remove graph {Id}! Reason: {@ValidationResults}", graph.GraphId, result.ValidationResults);
                    return (false, lastColumnVersion);
                }

                lastColumnVersion = result.VersionNumber;
            }

            return (true, lastColumnVersion);
        }

        /// <summary>
        /// Works in two passes over template.GraphTemplates. The first pass creates and links one
        /// graph per template under a fresh id, recording the ids in template order, so every graph
        /// is in the column before any series is added. The second pass adds series and layout to
        /// each graph. It returns at the first failure, and graphs created earlier are not removed
        /// here.
        /// </summary>
        private async Task<ApplyGraphColumnTemplateResult> AddNewGraphsToColumnAsync(
            ICommunicationObject @event,
            GraphColumnTemplate template,
            Guid columnId,
            Guid scriptId,
            Dictionary<Guid, StartedMeasurementInfo> startedMeasurements,
            Guid experimentId,
            Guid composerId,
            IList<GraphColumnTemplateFieldList> fieldLists)
        {
            var columnVersion = -1L;
            var graphVersions = new Dictionary<Guid, long>();
            var newGraphIds = new List<Guid>();
            foreach (var graphTemplate in template.GraphTemplates)
            {
                var graphId = Guid.NewGuid();
                newGraphIds.Add(graphId);

                // The command is produced from the incoming command via ToCommand and then filled
                // in for this graph. The template's layout is copied field by field into the
                // contract layout type.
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
                command.CanOpenSettingsWhenAdded = false;
                command.IgnoreConcurrency = true;
                var result = await _createGraphAndLinkToGraphColumnHandler.HandleAsync(command).ConfigureAwait(false);
                if (!result.IsSuccessful)
                {
                    _logger.LogError("Adding graphs by template: Could not add new graph in column {Id}, {@Results}!", columnId, result.ValidationResults);
                    // Here ColumnVersion is the failed command's VersionNumber. GraphVersions is
                    // still empty because the second pass has not started.
                    return new ApplyGraphColumnTemplateResult { Success = false, ColumnVersion = result.VersionNumber, GraphVersions = graphVersions };
                }

                _logger.LogInformation(
                    "Template {TemplateName}, added graph:{GraphName}, graph column version:{Version}",
                    template.Name,
                    graphTemplate.Name,
                    result.VersionNumber);
                // After the loop this holds the version from the last creation; with no graph
                // templates it stays -1.
                columnVersion = result.VersionNumber;
            }

            foreach (var graphTemplate in template.GraphTemplates)
            {
                // Pairs each template with its id from the first pass by position. With templates
                // A and B and ids g1 and g2, A takes g1, which is then removed, and B takes g2.
                // This relies on both loops enumerating GraphTemplates in the same order.
                var newGraphId = newGraphIds.First();
                newGraphIds.Remove(newGraphId);
                var addedSeries = await AddSeriesToGraphsAsync(graphTemplate, newGraphId, startedMeasurements, fieldLists, experimentId, composerId).ConfigureAwait(false);
                if (!addedSeries)
                {
                    _logger.LogError("Template series could not be added to graph:{Name}", graphTemplate.Name);
                    return new ApplyGraphColumnTemplateResult { Success = false, ColumnVersion = columnVersion, GraphVersions = graphVersions };
                }

                // Layout is applied after the series. A failed layout command is only logged
                // inside ApplyLayoutSettingsAsync, so its returned version is still recorded and
                // the loop continues.
                var layoutSettingsVersion = await ApplyLayoutSettingsAsync(@event, graphTemplate.LayoutSettings, newGraphId, experimentId).ConfigureAwait(false);
                graphVersions.Add(newGraphId, layoutSettingsVersion);
            }

            return new ApplyGraphColumnTemplateResult { Success = true, ColumnVersion = columnVersion, GraphVersions = graphVersions };
        }

        /// <summary>
        /// Builds all series for one graph from a single compatible field list and sends them
        /// together in one ApplyGraphSettings command. Returns false if no field list or
        /// measurement is found, if any series cannot be built, or if the command fails.
        /// </summary>
        private async Task<bool> AddSeriesToGraphsAsync(
            GraphTemplate template,
            Guid graphId,
            Dictionary<Guid, StartedMeasurementInfo> startedMeasurements,
            IList<GraphColumnTemplateFieldList> fieldLists,
            Guid experimentId,
            Guid composerId)
        {
            if (!FindCompatibleFieldListInStartedMeasurements(template, startedMeasurements, fieldLists, out var fieldList))
            {
                _logger.LogError("Could not find matching fieldlist for graph template:{Name}", template.Name);
                return false;
            }

            _logger.LogInformation("GraphTemplate {TemplateName}, found matching fieldlist {Name}, id:{Id}", template.Name, fieldList.Name, fieldList.ResponseId);

            // Resolves which started measurement the series will reference, using the field list
            // chosen above.
            var (found, measurementId) = GetMeasurement(template, startedMeasurements, fieldList);
            if (!found)
            {
                return false;
            }

            var addSeriesCommand = new ApplyGraphSettings
            {
                AggregateId = graphId,
                ComposerId = composerId,
                ExperimentId = experimentId,
                IgnoreConcurrency = true
            };

            foreach (var seriesTemplate in template.Series)
            {
                // Each y-axis attribute template is matched against the field list by name, unit
                // and field type. Attribute templates with no match are dropped rather than
                // failing, so two attribute templates with one match yield one AttributeField.
                var attributeFields = seriesTemplate.YAxisAttributeTemplates.Select(attr => fieldList.Fields.FirstOrDefault(f =>
                        f.Name == attr.Name
                        && f.Unit == attr.Unit
                        && f.FieldType == attr.FieldType))
                    .Where(matchingField => matchingField != null)
                    .Select(matchingField => new AttributeField(matchingField.FieldId, matchingField.Name, matchingField.Unit, matchingField.FieldType)).ToList();
                // A null series aborts this graph before the settings command is sent, so no
                // partial series set is applied.
                var series = CreateSeriesAsync(fieldList, measurementId, seriesTemplate.YAxis.Name, seriesTemplate.XAxis.Name, attributeFields);
                if (series == null)
                {
                    _logger.LogError("Could not create series for graph template:{Name}", template.Name);
                    return false;
                }

                addSeriesCommand.SeriesToCreate.Add(series);
            }

            // One command carries every series of the graph, so a failure here adds none of them.
            var result = await _applyGraphsSettings.HandleAsync(addSeriesCommand).ConfigureAwait(false);
            if (!result.IsSuccessful)
            {
                _logger.LogError("Could not complete SeriesDefinition, {@Results}", result.ValidationResults);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the measurement that uses the chosen field list. With no started measurements it
        /// reports success paired with Guid.Empty, matching the default field-list case in
        /// GetFirstCompatibleFieldListInStartedMeasurements.
        /// </summary>
        private Tuple<bool, Guid> GetMeasurement(
            GraphTemplate template,
            Dictionary<Guid, StartedMeasurementInfo> startedMeasurements,
            GraphColumnTemplateFieldList fieldList)
        {
            if (startedMeasurements.Count == 0)
            {
                _logger.LogWarning("Graph template:{Name}, no measurement has been started yet, adding series based on default fieldlist, id:{Id}", template.Name, fieldList.ResponseId);
                return new Tuple<bool, Guid>(true, Guid.Empty);
            }
            
            // Deconstructs the first dictionary entry whose measurement uses this field list. When
            // none does, FirstOrDefault yields the default pair, whose Value is null.
            var (_, value) = startedMeasurements.FirstOrDefault(item => item.Value.FieldListId == fieldList.ResponseId);
            if (value == null)
            {
                _logger.LogError("Could not find matching measurement for fieldlist, graph template:{Name}", template.Name);
                return new Tuple<bool, Guid>(false, Guid.Empty);
            }

            return new Tuple<bool, Guid>(true, value.MeasurementId);
        }

        /// <summary>
        /// Looks up the x and y fields by name only and takes the first field with each name;
        /// returns null if either is missing. The series is named after the y field and gets a new
        /// SeriesId. It runs synchronously and returns the header directly.
        /// </summary>
        private SeriesHeader CreateSeriesAsync(GraphColumnTemplateFieldList fieldList, Guid measurementId, string yFieldName, string xFieldName, List<AttributeField> attributeFields)
        {
            var yField = fieldList.Fields.FirstOrDefault(field => field.Name == yFieldName);
            var xField = fieldList.Fields.FirstOrDefault(field => field.Name == xFieldName);
            if (xField == null || yField == null)
            {
                return null;
            }

            _logger.LogInformation("GraphTemplate: now Create Series for {YField}, {XField}", yField.Name, xField.Name);
            var series = new SeriesHeader
            {
                SeriesId = Guid.NewGuid(),
                FieldListId = fieldList.ResponseId,
                FieldListName = fieldList.Name,
                MeasurementId = measurementId,
                AttributeFields = attributeFields,
                Name = yField.Name,
                XAxis =
                new AxisHeader
                {
                    FieldId = xField.FieldId,
                    Name = xField.Name,
                    Unit = xField.Unit
                },
                YAxis =
                new AxisHeader
                {
                    FieldId = yField.FieldId,
                    Name = yField.Name,
                    Unit = yField.Unit
                }
            };

            return series;
        }

        /// <summary>
        /// Try-pattern wrapper: the out value is the compatible field list or null, and the return
        /// value says which.
        /// </summary>
        private bool FindCompatibleFieldListInStartedMeasurements(
            GraphTemplate template,
            Dictionary<Guid, StartedMeasurementInfo> startedMeasurements,
            IList<GraphColumnTemplateFieldList> fieldLists,
            out GraphColumnTemplateFieldList matchingFieldList)
        {
            matchingFieldList = GetFirstCompatibleFieldListInStartedMeasurements(template, startedMeasurements, fieldLists);
            return matchingFieldList != null;
        }

        /// <summary>
        /// Returns null when no compatible field list exists. With no name match it returns null.
        /// If a name match feeds a started measurement, that list is used. If measurements exist
        /// but none use a name match, it returns null. With no started measurements, the first name
        /// match is used. The chosen list must then hold, for every series, x and y fields matching
        /// name, unit and field type.
        /// </summary>
        private GraphColumnTemplateFieldList GetFirstCompatibleFieldListInStartedMeasurements(
            GraphTemplate template,
            Dictionary<Guid, StartedMeasurementInfo> startedMeasurements,
            IList<GraphColumnTemplateFieldList> fieldLists)
        {
            // Names are compared after ToLowerInvariant, so "Sweep" and "SWEEP" match; field lists
            // with a null name are skipped.
            var matchingFieldLists = fieldLists
                .Where(f => f.Name != null && f.Name.ToLowerInvariant() == template.FieldListName.ToLowerInvariant()).ToList();
            // This only logs. The empty case is turned into a null result by the check below.
            if (matchingFieldLists.Count == 0)
            {
                _logger.LogError("Could not find any matching fieldlist for given fieldlist of template definition:{Name}", template.FieldListName);
            }

            // Picks the first name-matched field list that is the source of a started measurement.
            // If several started measurements use the same field list, the first one is taken.
            var firstFieldListMatchingStartedMeasurements = matchingFieldLists
                .Select(fl => startedMeasurements.Values.FirstOrDefault(m => m.FieldListId == fl.ResponseId))
                .FirstOrDefault(fl => fl != null);
            
            // The condition covers the no-name-match case and the case where measurements exist
            // but none use a matched list. With zero started measurements and at least one name
            // match, processing continues to the default below.
            if (firstFieldListMatchingStartedMeasurements == null && (startedMeasurements.Count > 0 || matchingFieldLists.Count == 0))
            {
                _logger.LogError(
                    "Error, StartedMeasurementInfo does not contain a measurement based on the matching fieldlist {Name}. The matching fieldlist must be the source of at least one started measurement, to which the GraphTemplate is applied!",
                    template.FieldListName);
                return null;
            }

            // Single assumes the name-matched field lists have distinct ResponseIds. A duplicate
            // would throw.
            // With no started measurements, the first name-matched field list is used as default.
            var matchingFieldList = firstFieldListMatchingStartedMeasurements == null
                ? matchingFieldLists.First()
                : matchingFieldLists.Single(fl => fl.ResponseId == firstFieldListMatchingStartedMeasurements.FieldListId);

            // Only the x and y axes are checked here. Y-axis attribute templates are matched later
            // and may be missing without failing.
            foreach (var series in template.Series)
            {
                var xFieldFound = matchingFieldList.Fields.FirstOrDefault(f => f.Name == series.XAxis.Name && f.Unit == series.XAxis.Unit && f.FieldType == series.XAxis.FieldType);
                if (xFieldFound == null)
                {
                    _logger.LogError(
                        "Could not find matching field for given fieldlist reference {Name}, required by graph template is: FieldName:{FieldName}, Unit:{Unit}, Type:{FieldType}",
                        template.FieldListName,
                        series.XAxis.Name,
                        series.XAxis.Unit,
                        series.XAxis.FieldType);
                    return null;
                }

                var yFieldFound = matchingFieldList.Fields.FirstOrDefault(f => f.Name == series.YAxis.Name && f.Unit == series.YAxis.Unit && f.FieldType == series.YAxis.FieldType);
                if (yFieldFound == null)
                {
                    _logger.LogError(
                        "Could not find matching field for given fieldlist reference {Name}, required by graph template is: FieldName:{FieldName}, Unit:{Unit}, Type:{FieldType}",
                        template.FieldListName,
                        series.YAxis.Name,
                        series.YAxis.Unit,
                        series.YAxis.FieldType);
                    return null;
                }
            }

            return matchingFieldList;
        }

        /// <summary>
        /// Sends the template's layout as a ChangeGraphLayout for the new graph and returns the
        /// resulting version whether or not the command succeeded; a failure is only logged.
        /// </summary>
        private async Task<long> ApplyLayoutSettingsAsync(ICommunicationObject @event, Aggregates.GraphColumnTemplates.Events.GraphLayoutSettings layoutSettings, Guid graphId, Guid experimentId)
        {
            var command = @event.ToCommand<Aggregates.GraphColums.Commands.ChangeGraphLayout>(this);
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
            var result = await _changeGraphLayout.HandleAsync(command).ConfigureAwait(false);
            if (!result.IsSuccessful)
            {
                _logger.LogError("Could not set graph layout for GraphTemplate, {@Results}", result.ValidationResults);
            }
            
            return result.VersionNumber;
        }

        /// <summary>
        /// Maps each PlotTypeEnum member to the PlotType of the same name. Any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private PlotType ToPlotType(PlotTypeEnum plotType)
        {
            switch (plotType)
            {
                case PlotTypeEnum.Point:
                    return PlotType.Point;
                case PlotTypeEnum.Line:
                    return PlotType.Line;
                case PlotTypeEnum.PointAndLine:
                    return PlotType.PointAndLine;
                case PlotTypeEnum.Auto:
                    return PlotType.Auto;
                default:
                    throw new ArgumentOutOfRangeException(nameof(plotType), plotType, null);
            }
        }
    }
}
