/*
 * Keeps a graph's state as events. Each registered Process overload checks one command type
 * against a GraphSnapshot and, if the checks pass, turns it into events. The Hydrate overloads
 * rebuild that snapshot from those events. A graph is either replayed from its event history or
 * created from a CreateGraph command. Both routes go through the private constructor, so the
 * processors and hydrators are registered before any event or command is handled.
 * ApplyGraphSettings is the longest path: it checks the whole request first, then emits its events
 * in a fixed order with increasing version offsets, ending with a regenerated graph name and a
 * summary event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.Graph;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands.ApplySettings;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Events;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate {
    /// <summary>
    /// Aggregate for one graph, holding its series, name, graph column and layout settings in
    /// _snapshot.
    /// </summary>
    public class GraphAggregate : AggregateBase
    {
        /// <summary>
        /// The state that validation reads and the Hydrate overloads change; it is created once per
        /// instance in the private constructor.
        /// </summary>
        private GraphSnapshot _snapshot;

        /// <summary>
        /// Shared setup for both public constructors: it creates an empty snapshot and binds each
        /// command and event type to its overload. A type with no registration here has no handler
        /// in this class; SeriesColorChanged, for example, has no hydrator.
        /// </summary>
        private GraphAggregate(ILogger logger) : base(logger)
        {
            _snapshot = CreateSnapshot<GraphSnapshot>();
            
            RegisterProcessor<AssignMeasurementToSeries>(Process);
            RegisterProcessor<ChangeGraphLayout>(Process);
            RegisterProcessor<DuplicateGraphFinish>(Process);
            RegisterProcessor<DeleteGraph>(Process);
            RegisterProcessor<ApplyGraphSettings>(Process);

            RegisterHydrator<SeriesCreated>(Hydrate);
            RegisterHydrator<SeriesDeleted>(Hydrate);
            RegisterHydrator<SeriesNameChanged>(Hydrate);
            RegisterHydrator<MeasurementToSeriesAssigned>(Hydrate);
            RegisterHydrator<SeriesDefinitionCompleted>(Hydrate);
            RegisterHydrator<GraphRenamed>(Hydrate);
            RegisterHydrator<GraphDeleted>(Hydrate);
            RegisterHydrator<GraphCreated>(Hydrate);
            RegisterHydrator<GraphLayoutChanged>(Hydrate);
        }

        /// <summary>
        /// Rebuilds an existing graph by replaying its stored events, in the given order, through
        /// the registered hydrators.
        /// </summary>
        public GraphAggregate(IEnumerable<IAggregateEvent> events, ILogger logger) : this(logger)
        {
            HydrateWith(events);
        }

        /// <summary>
        /// Creates a new graph from a command. If the command validations fail, no GraphCreated
        /// event is added, and the failures stay on the aggregate for the caller.
        /// </summary>
        public GraphAggregate(CreateGraph command, ILogger logger) : this(logger)
        {
            AddCommandValidations(command);
            if (!IsValid)
            {
                return;
            }

            var graphCreated = ToEvent<GraphCreated>(command);
            graphCreated.Name = command.Name;
            graphCreated.IsGraphColumnGraph = command.IsGraphColumnGraph;
            graphCreated.GraphColumnId = command.GraphColumnId;
            graphCreated.ScriptId = command.ScriptId;
            // New graphs always start expanded, whatever the command holds.
            graphCreated.IsExpanded = true;
            AddEvent(graphCreated);
        }

        /// <summary>
        /// Exposes the snapshot through the base type. The setter casts, so assigning a snapshot
        /// that is not a GraphSnapshot throws InvalidCastException.
        /// </summary>
        public override ISnapshot Snapshot
        {
            get => _snapshot;
            protected set => _snapshot = (GraphSnapshot)value;
        }

        /// <summary>
        /// Deletes the graph by emitting one SeriesDeleted per series, followed by GraphDeleted.
        /// </summary>
        private void Process(DeleteGraph command)
        {
            ICommunicationObject eventSource = command;
            // Iterates a copy of the list, so the loop is unaffected if the deletion events remove
            // entries from _snapshot.Series while it runs.
            foreach (var series in _snapshot.Series.ToList())
            {
                var seriesDeleted = ToEvent<SeriesDeleted>(eventSource);
                seriesDeleted.SeriesId = series.SeriesId;
                seriesDeleted.GraphColumnId = _snapshot.GraphColumnId;
                seriesDeleted.FieldListId = series.FieldListId;
                AddEvent(seriesDeleted);
                // Each new event is built from the previous one rather than from the command. With
                // series A and B the chain is command, then A deleted, then B deleted, then graph
                // deleted.
                eventSource = seriesDeleted;
            }

            var graphDeleted = ToEvent<GraphDeleted>(eventSource);
            graphDeleted.GraphColumnId = command.GraphColumnId;
            AddEvent(graphDeleted);
        }


        /// <summary>
        /// Records that a measurement feeds an existing series. An unknown SeriesId adds failure
        /// GraphAggregate_6 and emits nothing.
        /// </summary>
        private void Process(AssignMeasurementToSeries command)
        {
            CheckThatSeriesExists(command.SeriesId);

            if (!IsValid)
            {
                return;
            }

            var measurementToSeriesAssigned = ToEvent<MeasurementToSeriesAssigned>(command);
            measurementToSeriesAssigned.ExperimentId = command.ExperimentId;
            measurementToSeriesAssigned.MeasurementId = command.MeasurementId;
            measurementToSeriesAssigned.ScriptId = command.ScriptId;
            measurementToSeriesAssigned.ExperimentCellId = command.ExperimentCellId;
            measurementToSeriesAssigned.SeriesId = command.SeriesId;
            AddEvent(measurementToSeriesAssigned);
        }

        /// <summary>
        /// Changes the layout, but rejects a request that would change nothing unless
        /// IgnoreErrorWhenNoChange is set.
        /// </summary>
        private void Process(ChangeGraphLayout command)
        {
            // The request counts as unchanged only when the expanded flag, both axis units, the
            // visibility list and the diagram options all match the snapshot. A null visibility
            // list on either side counts as a match.
            if (!command.IgnoreErrorWhenNoChange &&
                _snapshot.LayoutSettings.IsExpanded == command.LayoutSettings.IsExpanded &&
                _snapshot.LayoutSettings.SelectedYAxisUnit == command.LayoutSettings.SelectedYAxisUnit &&
                _snapshot.LayoutSettings.SelectedXAxisUnit == command.LayoutSettings.SelectedXAxisUnit &&
                IsEmptyOrEqualSeriesVisibleList(command.LayoutSettings.SeriesVisibleList) &&
                _snapshot.LayoutSettings.DiagramOptions == command.LayoutSettings.DiagramOptions)
            {
                AddValidationFailure(new ValidationFailure("AggregateId", "Graph is already in the desired layout state.") { ErrorCode = "GraphAggregate_5", Severity = Severity.Error });
            }

            if (!IsValid)
            {
                return;
            }

            // The event carries the full settings object, and its hydrator replaces the snapshot's
            // LayoutSettings as a whole.
            var graphLayoutChanged = ToEvent<GraphLayoutChanged>(command);
            graphLayoutChanged.GraphColumnId = _snapshot.GraphColumnId;
            graphLayoutChanged.ExperimentId = command.ExperimentId;
            graphLayoutChanged.LayoutSettings = command.LayoutSettings;
            graphLayoutChanged.IgnoreErrorWhenNoChange = command.IgnoreErrorWhenNoChange;
            AddEvent(graphLayoutChanged);
        }

        /// <summary>
        /// One shared GraphOptions instance, holding the Nyquist, Bode and logarithmic-axis lookups
        /// that the Is…Series helpers and the default-layout step use.
        /// </summary>
        private static readonly GraphOptions GraphOptions = new GraphOptions();
        
        /// <summary>
        /// Applies a batch of series edits in two phases. First every part of the request is
        /// validated and failures are collected. Then, only if nothing failed, the events are
        /// emitted in this order: renames, removals, colour changes, plot-type changes, creations,
        /// an optional default layout, a graph rename, and GraphSettingsApplied.
        /// </summary>
        private void Process(ApplyGraphSettings command)
        {
            Logger.LogInformation(
                "GraphSettingsApplied entering: ExperimentId:{Id}, to remove:{RemoveCount} name changes:{NameChangeCount}, plot type changes:{PlotTypeChangeCount}, colors changes:{ColorChangeCount}, to create:{CreateCount}",
                command.ExperimentId, command.SeriesToRemove.Count, command.SeriesNameChanges.Count,
                command.SeriesPlotTypeChanges.Count, command.SeriesColorChanges.Count, command.SeriesToCreate.Count);
            
            // Every series the command removes, recolours, retypes or renames must already exist.
            // Each missing id adds its own GraphAggregate_6 failure.
            foreach (var series in command.SeriesToRemove.Concat<SeriesIdentification>(command.SeriesColorChanges).Concat(command.SeriesPlotTypeChanges).
                                                          Concat(command.SeriesNameChanges))
            {
                CheckThatSeriesExists(series.SeriesId);
            }

            // The series that will remain after the removals; new series are compared against
            // these.
            var validSeries = _snapshot.Series.Where(i => command.SeriesToRemove.All(j => j.SeriesId != i.SeriesId))
                .ToList();

            // Each new series must match the first remaining series in field list, X field and Y
            // unit. If every existing series is being removed, validSeries is empty and none of
            // these checks run.
            foreach (var series in command.SeriesToCreate)
            {
                if (validSeries.Any())
                {
                    var first = validSeries.First();
                    if (first.FieldListId != series.FieldListId)
                    {
                        AddValidationFailure(new ValidationFailure("SeriesToCreate", "FieldListId of series not equal to existing series") { ErrorCode = "GraphAggregate_3", Severity = Severity.Error });
                    }

                    if (first.XAxis.FieldId != series.XAxis.FieldId)
                    {
                        AddValidationFailure(new ValidationFailure("SeriesToCreate", "X field must be the same for all series") { ErrorCode = "GraphAggregate_7", Severity = Severity.Error });
                    }

                    if (first.YAxis.Unit != series.YAxis.Unit)
                    {
                        AddValidationFailure(new ValidationFailure("SeriesToCreate", "X fields must have the same unit") { ErrorCode = "GraphAggregate_8", Severity = Severity.Error });
                    }
                }
            }

            // Y field ids must be unique across the remaining and new series together. For
            // example, remaining Y fields {a, b} plus a new series on b group b twice, which adds
            // GraphAggregate_9.
            if (validSeries.Select(i => i.YAxis.FieldId)
                .Concat(command.SeriesToCreate.Select(i => i.YAxis.FieldId)).GroupBy(i => i).Any(i => i.Count() > 1))
            {
                AddValidationFailure(new ValidationFailure("SeriesToCreate", "Y fields must be unique") { ErrorCode = "GraphAggregate_9", Severity = Severity.Error });
            }

            if (!IsValid)
            {
                return;
            }

            // Offset added to each emitted event's version, whatever version ToEvent assigned. For
            // one rename plus one creation, the offsets are rename 0, SeriesCreated 1,
            // SeriesDefinitionCompleted 2, GraphRenamed (if the name changes) 3, and
            // GraphSettingsApplied 4.
            var v = 0;
            // Renames come before removals, so a series renamed and removed by one command still
            // exists when its rename is hydrated.
            foreach (var series in command.SeriesNameChanges)
            {
                var seriesNameChanged = ToEvent<SeriesNameChanged>(command);
                seriesNameChanged.GraphColumnId = _snapshot.GraphColumnId;
                seriesNameChanged.ExperimentId = command.ExperimentId;
                seriesNameChanged.SeriesId = series.SeriesId;
                seriesNameChanged.Name = series.Name;
                seriesNameChanged.VersionNumber += v++;
                AddEvent(seriesNameChanged);
            }

            foreach (var series in command.SeriesToRemove)
            {
                // Single finds the series being deleted, because the event needs its FieldListId.
                var s = _snapshot.Series.Single(i => i.SeriesId == series.SeriesId);

                var seriesDeleted = ToEvent<SeriesDeleted>(command);
                seriesDeleted.GraphColumnId = _snapshot.GraphColumnId;
                seriesDeleted.SeriesId = series.SeriesId;
                seriesDeleted.FieldListId = s.FieldListId;
                seriesDeleted.VersionNumber += v++;
                AddEvent(seriesDeleted);
            }

            foreach (var series in command.SeriesColorChanges)
            { 
                var seriesColorChanged = ToEvent<SeriesColorChanged>(command);
                seriesColorChanged.GraphColumnId = _snapshot.GraphColumnId;
                seriesColorChanged.ExperimentId = command.ExperimentId;
                seriesColorChanged.SeriesId = series.SeriesId;
                seriesColorChanged.SeriesColor = series.SeriesColor;
                seriesColorChanged.VersionNumber += v++;
                AddEvent(seriesColorChanged);
            }
            
            foreach (var series in command.SeriesPlotTypeChanges)
            { 
                var seriesPlotTypeChanged = ToEvent<SeriesPlotTypeChanged>(command);
                seriesPlotTypeChanged.GraphColumnId = _snapshot.GraphColumnId;
                seriesPlotTypeChanged.ExperimentId = command.ExperimentId;
                seriesPlotTypeChanged.SeriesId = series.SeriesId;
                seriesPlotTypeChanged.PlotType = series.PlotType;
                seriesPlotTypeChanged.VersionNumber += v++;
                AddEvent(seriesPlotTypeChanged);
            }
            
            // Each new series produces two events: SeriesCreated, which its hydrator adds to the
            // snapshot, and SeriesDefinitionCompleted, which carries the full definition including
            // measurement, composer, axes, attribute fields and plot type.
            foreach (var series in command.SeriesToCreate)
            {
                var seriesCreated = ToEvent<SeriesCreated>(command);
                seriesCreated.ExperimentId = command.ExperimentId;
                seriesCreated.SeriesId = series.SeriesId;
                seriesCreated.Series = series;
                seriesCreated.VersionNumber += v++;
                AddEvent(seriesCreated);

                var seriesDefinitionCompleted = ToEvent<SeriesDefinitionCompleted>(command);
                seriesDefinitionCompleted.ExperimentId = command.ExperimentId;
                seriesDefinitionCompleted.MeasurementId = series.MeasurementId;
                seriesDefinitionCompleted.ComposerId = command.ComposerId;
                seriesDefinitionCompleted.SeriesId = series.SeriesId;
                seriesDefinitionCompleted.SeriesName = series.Name;
                seriesDefinitionCompleted.FieldListId = series.FieldListId;
                seriesDefinitionCompleted.XFieldId = series.XAxis.FieldId;
                seriesDefinitionCompleted.XAxisName = series.XAxis.Name;
                seriesDefinitionCompleted.XAxisUnit = series.XAxis.Unit;
                seriesDefinitionCompleted.YFieldId = series.YAxis.FieldId;
                seriesDefinitionCompleted.YAxisName = series.YAxis.Name;
                seriesDefinitionCompleted.YAxisUnit = series.YAxis.Unit;
                seriesDefinitionCompleted.AttributeFields = series.AttributeFields;
                seriesDefinitionCompleted.PlotType = series.PlotType;
                seriesDefinitionCompleted.VersionNumber += v++;
                AddEvent(seriesDefinitionCompleted);
            }

            // A layout is picked only when the graph still has default diagram options, so
            // user-chosen options are never overwritten. The checks run in priority order: Nyquist
            // first, then Bode, then logarithmic axes, and only the first match emits an event.
            if (IsDefaultSettings())
            {
                if (command.SeriesToCreate.Any(IsNyquistSeries))
                {
                    var graphLayoutChanged = ToEvent<GraphLayoutChanged>(command);
                    graphLayoutChanged.GraphColumnId = _snapshot.GraphColumnId;
                    graphLayoutChanged.ExperimentId = command.ExperimentId;
                    // A fresh GraphLayoutSettings holds only the diagram options. Because the
                    // hydrator replaces LayoutSettings as a whole, the other layout fields take
                    // that type's initial values.
                    graphLayoutChanged.LayoutSettings = new GraphLayoutSettings
                    {
                        DiagramOptions = GraphOptions.NyquistDiagramOptions.DiagramOptions
                    };
                    graphLayoutChanged.VersionNumber += v++;
                    AddEvent(graphLayoutChanged);
                }
                else if (command.SeriesToCreate.Any(IsBodeSeries))
                {
                    var graphLayoutChanged = ToEvent<GraphLayoutChanged>(command);
                    graphLayoutChanged.GraphColumnId = _snapshot.GraphColumnId;
                    graphLayoutChanged.ExperimentId = command.ExperimentId;
                    graphLayoutChanged.LayoutSettings = new GraphLayoutSettings
                    {
                        DiagramOptions = GraphOptions.BodeDiagramOptions.DiagramOptions
                    };
                    graphLayoutChanged.VersionNumber += v++;
                    AddEvent(graphLayoutChanged);
                }
                else if (command.SeriesToCreate.Any(IsXLogSeries) || command.SeriesToCreate.Any(IsYLogSeries))
                {
                    var graphLayoutChanged = ToEvent<GraphLayoutChanged>(command);
                    graphLayoutChanged.GraphColumnId = _snapshot.GraphColumnId;
                    graphLayoutChanged.ExperimentId = command.ExperimentId;
                    graphLayoutChanged.LayoutSettings = new GraphLayoutSettings
                    {
                        DiagramOptions = new DiagramOptions()
                        {
                            IsXLog = command.SeriesToCreate.Any(IsXLogSeries),
                            IsYLog = command.SeriesToCreate.Any(IsYLogSeries)
                        }
                    };
                    graphLayoutChanged.VersionNumber += v++;
                    AddEvent(graphLayoutChanged);
                }
            }

            // When nothing was renamed, removed, recoloured, retyped or created, v is still 0. No
            // graph rename and no GraphSettingsApplied are raised, and the command is forced to
            // succeed instead.
            if (v > 0)
            {
                // The name is built from _snapshot.Series, which AddEvent has already hydrated
                // with this command's events, so it reflects the renamed, removed and new series.
                var newName = GenerateGraphName();
                // GraphRenamed is emitted only when the generated name differs from the current
                // one.
                if (_snapshot.Name != newName)
                {
                    var graphRenamed = ToEvent<GraphRenamed>(command);
                    graphRenamed.Name = newName;
                    graphRenamed.GraphColumnId = _snapshot.GraphColumnId;
                    graphRenamed.VersionNumber += v++;
                    AddEvent(graphRenamed);
                }

                var graphSettingsApplied = ToEvent<GraphSettingsApplied>(command);
                graphSettingsApplied.ExperimentId = command.ExperimentId;
                graphSettingsApplied.IgnoreConcurrency = command.IgnoreConcurrency;
                graphSettingsApplied.VersionNumber += v++;
                AddEvent(graphSettingsApplied);
            }
            else
            {
                ForceSuccessful = true;
            }
        }

        /// <summary>
        /// Closes a duplication by emitting DuplicateGraphFinished for the command's graph column.
        /// This path has no validation.
        /// </summary>
        private void Process(DuplicateGraphFinish command)
        {
            var duplicateGraphFinished = ToEvent<DuplicateGraphFinished>(command);
            duplicateGraphFinished.GraphColumnId = command.GraphColumnId;
            AddEvent(duplicateGraphFinished);
        }

        /// <summary>
        /// Returns true when either visibility list is null. Otherwise it compares the two
        /// dictionaries with SequenceEqual, which checks their key/value pairs in enumeration
        /// order.
        /// </summary>
        private bool IsEmptyOrEqualSeriesVisibleList(IDictionary<string, bool> seriesVisibleList)
        {
            if (_snapshot.LayoutSettings.SeriesVisibleList == null)
            {
                return true;
            }

            if (seriesVisibleList == null)
            {
                return true;
            }

            return _snapshot.LayoutSettings.SeriesVisibleList.SequenceEqual(seriesVisibleList);
        }

        private string GenerateGraphName()
        {
            var name = new StringBuilder();
            foreach (var series in _snapshot.Series)
            {
                var seriesName = series.Name;
                if (string.IsNullOrWhiteSpace(seriesName))
                {
                    seriesName = series.YAxis.Name;
                }
                if (!string.IsNullOrEmpty(seriesName))
                {
                    name.Append($"{seriesName}");

                    // A separator goes after every series except the one at the last index of the
                    // list.
                    if (_snapshot.Series.IndexOf(series) < _snapshot.Series.Count - 1)
                    {
                        name.Append(" | ");
                    }
                }
            }

            if (_snapshot.Series.Count > 0)
            {
                name.Append($" vs. {_snapshot.Series.First().XAxis.Name}");
            }

            var nameString = name.ToString();
            // Names longer than 74 characters are cut to their first 74 characters plus "..". An
            // 80-character name therefore becomes 76 characters.
            nameString = nameString.Length <= 74 ? nameString : nameString.Substring(0, 74) + "..";

            return nameString;
        }

        /// <summary>
        /// Adds the created series to the snapshot, copying its ids and both axes. NameIsEmpty is
        /// set when the name is null or whitespace.
        /// </summary>
        private void Hydrate(SeriesCreated @event)
        {
            _snapshot.Series.Add(new SeriesEntity
            {
                SeriesId = @event.SeriesId,
                NameIsEmpty = string.IsNullOrWhiteSpace(@event.Series.Name),
                Name = @event.Series.Name,
                MeasurementId = @event.Series.MeasurementId,
                FieldListId = @event.Series.FieldListId,
                XAxis = new AxisEntity
                {
                    Name = @event.Series.XAxis.Name, 
                    Unit = @event.Series.XAxis.Unit, 
                    FieldId = @event.Series.XAxis.FieldId
                },
                YAxis = new AxisEntity
                {
                    Name = @event.Series.YAxis.Name, 
                    Unit = @event.Series.YAxis.Unit, 
                    FieldId = @event.Series.YAxis.FieldId
                }
            });
        }

        /// <summary>
        /// This event carries no state the snapshot keeps, so replaying it changes nothing.
        /// </summary>
        private void Hydrate(SeriesDefinitionCompleted @event)
        { }

        private void Hydrate(MeasurementToSeriesAssigned @event)
        {
            // Single throws unless exactly one series has the id, so replay needs the series to be
            // created first.
            _snapshot.Series.Single(item => item.SeriesId == @event.SeriesId).MeasurementId = @event.MeasurementId;
        }

        /// <summary>
        /// Renames the series and keeps NameIsEmpty in step with the new name.
        /// </summary>
        private void Hydrate(SeriesNameChanged @event)
        {
            var item = _snapshot.Series.Single(item => item.SeriesId == @event.SeriesId);
            item.Name = @event.Name;
            item.NameIsEmpty = string.IsNullOrWhiteSpace(@event.Name);
        }

        /// <summary>
        /// Removes the series. Like the other series hydrators, it throws if the id is not present
        /// exactly once.
        /// </summary>
        private void Hydrate(SeriesDeleted @event)
        {
            var item = _snapshot.Series.Single(item => item.SeriesId == @event.SeriesId);
            _snapshot.Series.Remove(item);
        }

        /// <summary>
        /// Sets up the layout defaults: empty axis units and an empty visibility list. The graph's
        /// name is not taken from this event.
        /// </summary>
        private void Hydrate(GraphCreated @event)
        {
            _snapshot.GraphColumnId = @event.GraphColumnId;
            _snapshot.ScriptId = @event.ScriptId;
            _snapshot.LayoutSettings.IsExpanded = @event.IsExpanded;
            _snapshot.LayoutSettings.SelectedYAxisUnit = string.Empty;
            _snapshot.LayoutSettings.SelectedXAxisUnit = string.Empty;
            _snapshot.LayoutSettings.SeriesVisibleList = new Dictionary<string, bool>();
        }

        private void Hydrate(GraphRenamed @event)
        {
            _snapshot.Name = @event.Name;
        }

        private void Hydrate(GraphDeleted @event)
        {
            // Marks the aggregate deleted through the base class flag; the snapshot itself is left
            // as it is.
            IsDeleted = true;
        }

        private void Hydrate(GraphLayoutChanged @event)
        {
            _snapshot.LayoutSettings = @event.LayoutSettings;
        }

        /// <summary>
        /// Adds a validation failure instead of throwing, so several checks can report together
        /// before IsValid is read.
        /// </summary>
        private void CheckThatSeriesExists(Guid seriesId)
        {
            if (_snapshot.Series.All(item => item.SeriesId != seriesId))
            {
                AddValidationFailure(new ValidationFailure(nameof(seriesId), "SeriesId does not exists") { ErrorCode = "GraphAggregate_6", Severity = Severity.Error });
            }
        }
        /// <summary>
        /// True only when all seven diagram flags (inversion, log scale and show-zero on each axis,
        /// plus one-to-one) are off.
        /// </summary>
        public bool IsDefaultSettings() => !_snapshot.LayoutSettings.DiagramOptions.IsXInverted &&
                                           !_snapshot.LayoutSettings.DiagramOptions.IsYInverted &&
                                           !_snapshot.LayoutSettings.DiagramOptions.IsXLog &&
                                           !_snapshot.LayoutSettings.DiagramOptions.IsYLog &&
                                           !_snapshot.LayoutSettings.DiagramOptions.ShowXZero &&
                                           !_snapshot.LayoutSettings.DiagramOptions.ShowYZero &&
                                           !_snapshot.LayoutSettings.DiagramOptions.IsOneToOne;

        /// <summary>
        /// A series counts as Nyquist when both its X and Y axis names are among the Nyquist
        /// fields, in either role.
        /// </summary>
        public bool IsNyquistSeries(SeriesHeader series) => GraphOptions.NyquistDiagramOptions.Fields.Contains(series.XAxis.Name) &&
                                                            GraphOptions.NyquistDiagramOptions.Fields.Contains(series.YAxis.Name);

        /// <summary>
        /// Unlike Nyquist, Bode needs an exact X/Y name pair from the configured combinations, so
        /// swapped axes do not match.
        /// </summary>
        public bool IsBodeSeries(SeriesHeader series) => GraphOptions.BodeDiagramOptions.AxisCombinations.Any(combination => combination.X == series.XAxis.Name && combination.Y == series.YAxis.Name);

        /// <summary>
        /// Matches the X axis name exactly against the logarithmic-axis field names.
        /// </summary>
        public bool IsXLogSeries(SeriesHeader series) => GraphOptions.LogarithmicAxis.Fields.Any(name => name == series.XAxis.Name);

        /// <summary>
        /// The Y-axis counterpart of IsXLogSeries, using the same field list.
        /// </summary>
        public bool IsYLogSeries(SeriesHeader series) => GraphOptions.LogarithmicAxis.Fields.Any(name => name == series.YAxis.Name);
    }
}
