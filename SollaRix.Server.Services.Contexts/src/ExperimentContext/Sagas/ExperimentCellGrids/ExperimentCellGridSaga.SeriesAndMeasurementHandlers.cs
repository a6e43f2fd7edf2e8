/*
 * Keeps an experiment's cell-grid document in step with series and measurement events. Each
 * handler loads the document, finds cell grids, columns, graphs and series by id, changes them in
 * place and upserts the whole document through _writer. The four series-edit handlers return early
 * while importing or when the event's experiment is unrelated. The definition-completed and
 * measurement handlers have no such guard. Series edits stamp the event's VersionNumber on the
 * owning graph, and the measurement handler sends a notification after its upsert.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellGrids;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCellGrids;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.CellGrid;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Events;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentCellGrids;

public partial class ExperimentCellGridSaga : SagaBase {
    /// <summary>
    /// Matches on graph id only, so the new series is added to that graph in every column and cell
    /// grid where it appears. The Any check skips graphs that already hold the series id, so a
    /// repeated event adds nothing twice.
    /// </summary>
    private async Task HandleAsync(SeriesCreated @event) {
        if (IsImporting) return;
        if (IsExperimentUnrelated(@event.ExperimentId)) return;

        var document = GetDocument(@event.ExperimentId);
        var updated = from cellGrid in document.CellGrids
                      from column in cellGrid.GridGraphColumns
                      from graph in column.GridGraphs
                      where graph.GridGraphId == @event.AggregateId
                          && !graph.GridSeries.Any(series => series.GridSeriesId == @event.SeriesId)
                      select new { cellGrid, column, graph };
        foreach (var item in updated) {
            // The measurement is resolved per column from that column's StartedMeasurements, so
            // one series can get different measurement ids in different columns.
            var measurementId = ResolveMeasurementForCellGridSeries(@event.Series.MeasurementId, @event.Series.FieldListId, item.column.StartedMeasurements);
            var series = new CellGridSeries {
                GridSeriesName = @event.Series.Name,
                GridSeriesId = @event.SeriesId,
                FieldListId = @event.Series.FieldListId,
                FieldListName = @event.Series.FieldListName,
                MeasurementId = measurementId,
                AttributeFields = @event.Series.AttributeFields,
                PlotType = ToPlotType(@event.Series.PlotType),
                X = GetAxis(@event.Series.FieldListId, @event.Series.XAxis.FieldId, @event.Series.XAxis.Name),
                Y = GetAxis(@event.Series.FieldListId, @event.Series.YAxis.FieldId, @event.Series.YAxis.Name)
            };
            item.graph.GridSeries.Add(series);
            // The graph takes the event's version, so after each handled event it carries the
            // version of the latest series change applied to it.
            item.graph.VersionNumber = @event.VersionNumber;
        }
        // The document is upserted even when nothing matched, which then writes it back unchanged.
        await _writer.UpsertAsync(document).ConfigureAwait(false);
    }

    private async Task HandleAsync(SeriesColorChanged @event) {
        if (IsImporting) return;
        if (IsExperimentUnrelated(@event.ExperimentId)) return;

        var document = GetDocument(@event.ExperimentId);
        // Narrows to the cell grids found for this column, graph and series. The query then
        // rechecks all three ids, so only the series in the named column changes, unlike
        // SeriesCreated, which matches the graph in any column.
        var experimentCellIds = GetExperimentCellIds(document, @event.GraphColumnId, @event.AggregateId, @event.SeriesId);
        var updated = from cellGrid in GetCellGrids(document, experimentCellIds)
                      from column in cellGrid.GridGraphColumns
                      from graph in column.GridGraphs
                      from series in graph.GridSeries
                      where graph.GridGraphId == @event.AggregateId
                          && column.GridGraphColumnId == @event.GraphColumnId
                          && series.GridSeriesId == @event.SeriesId
                      select new { cellGrid, column, graph, series };
        // Same id triple as the other edit handlers. For each series that matches, the four colour
        // channels are copied one by one from the event's SeriesColor.
        foreach (var item in updated) {
            item.series.R = @event.SeriesColor.Red;
            item.series.G = @event.SeriesColor.Green;
            item.series.B = @event.SeriesColor.Blue;
            item.series.A = @event.SeriesColor.Alpha;
            item.graph.VersionNumber = @event.VersionNumber;
        }
        await _writer.UpsertAsync(document).ConfigureAwait(false);
    }

    private async Task HandleAsync(SeriesPlotTypeChanged @event) {
        if (IsImporting) return;
        if (IsExperimentUnrelated(@event.ExperimentId)) return;

        var document = GetDocument(@event.ExperimentId);
        var experimentCellIds = GetExperimentCellIds(document, @event.GraphColumnId, @event.AggregateId, @event.SeriesId);
        var updated = from cellGrid in GetCellGrids(document, experimentCellIds)
                      from column in cellGrid.GridGraphColumns
                      from graph in column.GridGraphs
                      from series in graph.GridSeries
                      where graph.GridGraphId == @event.AggregateId
                          && column.GridGraphColumnId == @event.GraphColumnId
                          && series.GridSeriesId == @event.SeriesId
                      select new { cellGrid, column, graph, series };
        foreach (var item in updated) {
            // The event's plot type is mapped through ToPlotType, the same mapping SeriesCreated
            // uses.
            item.series.PlotType = ToPlotType(@event.PlotType);
            item.graph.VersionNumber = @event.VersionNumber;
        }
        await _writer.UpsertAsync(document).ConfigureAwait(false);
    }

    private async Task HandleAsync(SeriesNameChanged @event) {
        if (IsImporting) return;
        if (IsExperimentUnrelated(@event.ExperimentId)) return;

        var document = GetDocument(@event.ExperimentId);
        var experimentCellIds = GetExperimentCellIds(document, @event.GraphColumnId, @event.AggregateId, @event.SeriesId);
        var updated = from cellGrid in GetCellGrids(document, experimentCellIds)
                      from column in cellGrid.GridGraphColumns
                      from graph in column.GridGraphs
                      from series in graph.GridSeries
                      where graph.GridGraphId == @event.AggregateId
                          && column.GridGraphColumnId == @event.GraphColumnId
                          && series.GridSeriesId == @event.SeriesId
                      select new { cellGrid, column, graph, series };
        foreach (var item in updated) {
            // Only the display name changes; the series id, field list and axes stay as they are.
            item.series.GridSeriesName = @event.Name;
            item.graph.VersionNumber = @event.VersionNumber;
        }
        await _writer.UpsertAsync(document).ConfigureAwait(false);
    }

    private async Task HandleAsync(SeriesDefinitionCompleted @event) {
        // Unlike the edit handlers, this runs while importing and for any experiment id it is
        // given.
        var document = GetDocument(@event.ExperimentId);
        var experimentCellIds = GetExperimentCellIds(document);
        var scriptGraphs = GetCellGrids(document, experimentCellIds);
        // ToList collects all matching grids first, so the sequence is fully read before
        // UpdateGraphVersionInCellGrid changes any grid.
        foreach (var cellGrid in scriptGraphs.ToList()) {
            UpdateGraphVersionInCellGrid(cellGrid, @event.AggregateId, @event.VersionNumber);
        }
        await _writer.UpsertAsync(document).ConfigureAwait(false);
    }

    private async Task HandleAsync(MeasurementToCellAdded @event) {
        // If a measurement is running in a cell the measurement has to be shown in the
        // cell view even if the cell belongs to a compare group that does not show
        // experiment data and even if the cell does not contain a selected CellGridGraphColumn.
        var document = GetDocument(@event.ExperimentExecutionId);
        // The event's aggregate is the cell, so Single throws unless exactly one grid has this
        // ExperimentCellId.
        var cellGrid = document.CellGrids.Single(cellGrid => cellGrid.ExperimentCellId == @event.AggregateId);

        if (@event.IsLogfile) {
            // The logfile path also uses Single, so the cell must have exactly one column for the
            // composer; a later logfile measurement overwrites the earlier
            // LogMeasurementId.
            cellGrid.GridGraphColumns.Single(column => column.ComposerId == @event.ComposerId)
                .LogMeasurementId = @event.MeasurementId;

            // The upsert comes before the notification, so anyone reacting to it can read the new
            // LogMeasurementId from the stored document.
            await _writer.UpsertAsync(document).ConfigureAwait(false);

            await _notification.NotifyAsync(new LogMeasurementAddedToCellMessage {
                LogMeasurementId = @event.MeasurementId,
                CellGridId = cellGrid.ExperimentCellId,
                ComposerId = @event.ComposerId
            }).ConfigureAwait(false);
        }
        else {
            // A later non-log measurement overwrites the ScriptId of the cell grid.
            cellGrid.ScriptId = @event.ScriptId;
            // Unlike the logfile path, every column of the composer gets the entry, and a cell
            // with no such column still records the ScriptId and is saved.
            foreach (var column in cellGrid.GridGraphColumns.Where(column => column.ComposerId == @event.ComposerId)) {
                // The check keeps a repeated event from adding the same measurement again, and the
                // first FieldListId stored for it stays.
                if (!column.StartedMeasurements.ContainsKey(@event.MeasurementId)) {
                    column.StartedMeasurements.Add(@event.MeasurementId, new StartedMeasurementInfo {
                        MeasurementId = @event.MeasurementId,
                        GraphColumnId = column.GridGraphColumnId,
                        FieldListId = @event.FieldListId
                    });
                }
            }

            await _writer.UpsertAsync(document).ConfigureAwait(false);
            // The notification is sent only after the document holding the new started measurement
            // has been written.
            await NotifyMeasurementAddedToCellAsync(document, @event, cellGrid).ConfigureAwait(false);
        }
    }
}
