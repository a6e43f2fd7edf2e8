/*
 * Keeps experiment cell-grid documents in step with graph events: a graph rename updates the
 * stored graph name, and a series deletion removes that series from the matching grid graphs. Both
 * handlers do nothing while IsImporting is set. Otherwise they find the one experiment document
 * whose cell grids hold the event's graph column and graph, reload it through GetDocument, and
 * narrow its grids with GetExperimentCellIds and GetCellGrids. Each matching graph takes the
 * event's VersionNumber, and the edited experiment is written back with one upsert.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCellGrids;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Experiments;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Events;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentCellGrids;

public partial class ExperimentCellGridSaga : SagaBase
{
    public async Task Handle(GraphRenamed @event)
    {
        if (IsImporting)
            return;

        // SingleOrDefault yields null when no experiment holds this column and graph pair, and
        // throws if more than one does.
        var document = _reader.Get().Where(exp => exp.CellGrids.Any(cg => cg.GridGraphColumns.Any(col => col.GridGraphColumnId == @event.GraphColumnId && col.GridGraphs.Any(graph => graph.GridGraphId == @event.AggregateId))))
                              .SingleOrDefault();

        if (document is null)
        {
            Logger.LogDebug($"Could not handle {nameof(GraphRenamed)}, obviously the graph has been deleted before. This may occur when an experiment is deleted at once!");
            return;
        }

        // Only the id is taken from the query result; the experiment that is changed and upserted
        // comes from GetDocument.
        var experimentId = document.ResponseId;

        var experiment = GetDocument(experimentId);
        // Passes default(Guid) in the position where the SeriesDeleted handler passes its
        // SeriesId.
        var experimentCellIds = GetExperimentCellIds(experiment, @event.GraphColumnId, @event.AggregateId, default(Guid));
        // Flattens grids into grid, column and graph triples and keeps those whose column id and
        // graph id both match, so a graph held in several selected grids is renamed in each.
        var cellGrids = GetCellGrids(experiment, experimentCellIds)
                      .SelectMany(item => item.GridGraphColumns, (grid, column) => new { grid, column })
                      .SelectMany(item => item.column.GridGraphs, (gridColumn, graph) => new { gridColumn.grid, gridColumn.column, graph })
                      .Where(item => item.column.GridGraphColumnId == @event.GraphColumnId && item.graph.GridGraphId == @event.AggregateId);

        foreach (var item in cellGrids)
        {
            item.graph.GraphName = @event.Name;
            item.graph.VersionNumber = @event.VersionNumber;
        }

        // The upsert runs once, after all matches are changed; with no matches the experiment is
        // still written back unchanged.
        await _writer.UpsertAsync(experiment).ConfigureAwait(false);
    }

    public async Task Handle(SeriesDeleted @event)
    {
        if (IsImporting)
            return;

        var document = _reader.Get().Where(exp => exp.CellGrids.Any(cg => cg.GridGraphColumns.Any(col => col.GridGraphColumnId == @event.GraphColumnId && col.GridGraphs.Any(graph => graph.GridGraphId == @event.AggregateId))))
                              .SingleOrDefault();

        if (document is null)
        {
            Logger.LogDebug($"Could not handle {nameof(SeriesDeleted)}, obviously the graph has been deleted before. This may occur when an experiment is deleted at once!");
            return;
        }

        var experimentId = document.ResponseId;

        var experiment = GetDocument(experimentId);
        var experimentCellIds = GetExperimentCellIds(experiment, @event.GraphColumnId, @event.AggregateId, @event.SeriesId);

        // Adds the series level, and ToList materialises the matches because the loop below
        // removes entries from the same GridSeries collections the query walks.
        var cellGrids = GetCellGrids(experiment, experimentCellIds)
                       .SelectMany(item => item.GridGraphColumns, (grid, column) => new { grid, column })
                       .SelectMany(item => item.column.GridGraphs, (gridColumn, graph) => new { gridColumn.grid, gridColumn.column, graph })
                       .SelectMany(item => item.graph.GridSeries, (gridColumn, series) => new { gridColumn.grid, gridColumn.column, gridColumn.graph, series })
                       .Where(item => item.column.GridGraphColumnId == @event.GraphColumnId && item.graph.GridGraphId == @event.AggregateId && item.series.GridSeriesId == @event.SeriesId)
                       .ToList();

        foreach (var item in cellGrids)
        {
            // Single throws unless the graph holds exactly one series with this id.
            var gridSeries = item.graph.GridSeries.Single(x => x.GridSeriesId == @event.SeriesId);
            item.graph.GridSeries.Remove(gridSeries);
            item.graph.VersionNumber = @event.VersionNumber;
        }

        await _writer.UpsertAsync(experiment)
                     .ConfigureAwait(false);
    }
}
