/*
 * Applies graph events to the experiment cell grid read model and tells clients about the changes.
 * In that model each document holds cell grids, each grid holds graph columns, and each column
 * holds graphs. The handlers first find the right document, either by the event's experiment id or
 * by searching the reader for the column and graph pair. They then change the matching graphs or
 * columns in memory and write the whole document back with _writer.UpsertAsync. Three handlers do
 * nothing while IsImporting is set; the GraphSettingsApplied handler has no such check.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellGrids;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCellGrids;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Logging;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.CellGrid;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Events;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentCellGrids
{
    public partial class ExperimentCellGridSaga : SagaBase
    {
        private async Task HandleAsync(GraphPositionInListChanged @event)
        {
            if (IsImporting)
                return;

            // The event's experiment id is used unless the experiment is unrelated. In that case
            // the id is taken from the document whose cell grids hold column AggregateId
            // containing graph GraphId. SingleOrDefault throws if more than one document matches.
            var responseId = @event.ExperimentId;

            if (IsExperimentUnrelated(@event.ExperimentId))
            {
                // Get the actual experiment id for this cell grid
                var cellGridDoc = _reader.Get().Where(exp => exp.CellGrids.Any(cg => cg.GridGraphColumns.Any(col => col.GridGraphColumnId == @event.AggregateId && col.GridGraphs.Any(graph => graph.GridGraphId == @event.GraphId)))).SingleOrDefault();

                // A null result means no document still holds this column and graph pair, so the
                // event is only logged and nothing is written.
                if (cellGridDoc == null)
                {
                    Logger.LogDebug("Could not handle GraphPositionInListChanged, obviously the graph has been deleted before. This may occur when an experiment is deleted at once!");
                    return;
                }

                responseId = cellGridDoc.ResponseId;
            }

            var experimentCell = GetDocument(responseId);

            // Flattens the document into grid, column and graph triples so that each match keeps
            // its grid for the notification. For example, if the pair appears in two cell grids,
            // there are two triples, two updates and two messages. ToList fixes the matches so the
            // loop after the upsert sees the same set.
            var itemsToUpdate = experimentCell.CellGrids.SelectMany(item => item.GridGraphColumns, (grid, column) => new { grid, column })
                .SelectMany(item => item.column.GridGraphs, (gridColumn, graph) => new { gridColumn.grid, gridColumn.column, graph })
                .Where(item => item.column.GridGraphColumnId == @event.AggregateId && item.graph.GridGraphId == @event.GraphId)
                .ToList();

            foreach (var itemToUpdate in itemsToUpdate)
            {
                // The event's version number goes onto the column, not the graph. The notification
                // later reads it back from the column.
                itemToUpdate.column.VersionNumber = @event.VersionNumber;
                itemToUpdate.graph.PositionInList = @event.PositionInList;
            }

            // upsert the read model
            await _writer.UpsertAsync(experimentCell).ConfigureAwait(false);

            // Messages go out one per matched triple, and only after the upsert has completed.
            foreach (var itemToUpdate in itemsToUpdate)
            {
                // notify clients
                await _notification.NotifyAsync(new GraphPositionInListChangedMessage()
                {
                    CellGroupId = itemToUpdate.grid.CellGroupId,
                    ExperimentId = itemToUpdate.grid.ExperimentId,
                    GraphId = itemToUpdate.graph.GridGraphId,
                    VersionNumber = itemToUpdate.column.VersionNumber,
                    PositionInList = @event.PositionInList
                }).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Updates version numbers first, then sends one settings message keyed by the event's
        /// AggregateId as the graph id.
        /// </summary>
        private async Task HandleAsync(GraphSettingsApplied arg)
        {
            await GraphAndColumnVersionNumberUpdaterAsync(arg).ConfigureAwait(false);

            await NotifyGraphSettingsAppliedAsync(arg.AggregateId, arg.VersionNumber).ConfigureAwait(false);
        }

        private Task NotifyGraphSettingsAppliedAsync(Guid graphId, long versionNumber)
        {
            return _notification.NotifyAsync(new GraphSettingsAppliedMessage()
            {
                GraphId = graphId,
                VersionNumber = versionNumber
            });
        }

        /// <summary>
        /// Unlike the position handler, events for an unrelated experiment are dropped here instead
        /// of being traced to another document.
        /// </summary>
        private async Task HandleAsync(GraphLayoutChanged @event)
        {
            if (IsImporting)
                return;

            if (IsExperimentUnrelated(@event.ExperimentId))
                return;

            var experimentCell = GetDocument(@event.ExperimentId);

            // This query is lazy and is enumerated only once, by the loop below.
            var itemsToUpdate = experimentCell.CellGrids.Where(cg => cg.GridGraphColumns.Any(gc => gc.GridGraphs.Any(g => g.GridGraphId == @event.AggregateId)));

            foreach (var itemToUpdate in itemsToUpdate)
            {
                var query = itemToUpdate.GridGraphColumns.SelectMany(item => item.GridGraphs).Where(item => item.GridGraphId == @event.AggregateId);
                foreach (var graphToUpdate in query)
                {
                    graphToUpdate.LayoutSettings = @event.LayoutSettings;
                    // Here the graph gets the event's version, whereas the position handler stamps
                    // the column.
                    graphToUpdate.VersionNumber = @event.VersionNumber;
                }
            }

            await _writer.UpsertAsync(experimentCell).ConfigureAwait(false);
        }

        /// <summary>
        /// The document is found by searching for the column and graph pair, not by an experiment
        /// id on the event.
        /// </summary>
        private async Task HandleAsync(GraphDeleted @event)
        {
            if (IsImporting)
                return;

            var experimentCell = _reader.Get().Where(exp => exp.CellGrids.Any(cg => cg.GridGraphColumns.Any(col => col.GridGraphColumnId == @event.GraphColumnId && col.GridGraphs.Any(graph => graph.GridGraphId == @event.AggregateId)))).SingleOrDefault();

            if (experimentCell == null)
            {
                // Obviously the experiment has been deleted before
                Logger.LogDebug("Could not handle GraphDeleted, obviously the graph has been deleted before. This may occur when an experiment is deleted at once!");
                return;
            }

            var experimentId = experimentCell.ResponseId;

            var experimentCellDocument = GetDocument(experimentId);

            // Narrows the work to the cell grids returned by GetExperimentCellIds and GetCellGrids
            // before the graph is matched.
            var cellIds = GetExperimentCellIds(experimentCellDocument, @event.GraphColumnId, @event.AggregateId, default(Guid));

            // ToList is required because the loop removes graphs from the same GridGraphs
            // collections this query walks. A lazy query would be enumerating a collection while
            // it changes.
            var cellGrids = GetCellGrids(experimentCellDocument, cellIds)
                .SelectMany(item => item.GridGraphColumns, (grid, column) => new { grid, column })
                .SelectMany(item => item.column.GridGraphs, (gridColumn, graph) => new { gridColumn.grid, gridColumn.column, graph })
                .Where(item => item.column.GridGraphColumnId == @event.GraphColumnId && item.graph.GridGraphId == @event.AggregateId)
                .ToList();

            foreach (var item in cellGrids)
            {
                // Single throws unless the column holds exactly one graph with this id. The Where
                // filter above ensures there is at least one.
                var itemToUpdate = item.column.GridGraphs.Where(x => x.GridGraphId == @event.AggregateId).Single();

                item.column.GridGraphs.Remove(itemToUpdate);

                // Sent before the upsert, once per removal. Added is false, and GraphAddedInfo
                // carries an empty name and position -1 because nothing was added.
                await _notification.NotifyAsync(new ExperimentCellGridGraphAddedOrRemovedMessage()
                {
                    ExperimentId = item.grid.ExperimentId,
                    CellGroupId = item.grid.CellGroupId,
                    ComposerId = item.column.ComposerId,
                    GraphId = itemToUpdate.GridGraphId,
                    Added = false,
                    GraphAddedInfo = new GraphAddedInfo()
                    {
                        GraphName = string.Empty,
                        PositionInList = -1,
                        CanOpenSettingsWhenAdded = false
                    }
                }).ConfigureAwait(false);
            }

            // upsert the read model
            await _writer.UpsertAsync(experimentCellDocument).ConfigureAwait(false);
        }
    }
}
