using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCellGrids;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Events;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentCellGrids;

/// <summary>
/// Graph renames, series removals and the version numbers of graphs and columns that no handler
/// takes, applied to every cell grid document that holds the graph or column.
/// </summary>
public partial class ExperimentCellGridSaga
{
    private Task HandleAsync(GraphRenamed @event) =>
        UpdateGraphsAsync(@event, graph => graph.GraphName = @event.Name);

    private Task HandleAsync(SeriesDeleted @event) =>
        UpdateGraphsAsync(@event, graph => graph.GridSeries.RemoveAll(series => series.GridSeriesId == @event.SeriesId));

    /// <summary>
    /// The not-processed callback: an event of a graph or column moves the version number of each
    /// copy forward, so a client comparing versions reloads it.
    /// </summary>
    private async Task GraphAndColumnVersionNumberUpdaterAsync(IAggregateEvent @event)
    {
        if (IsImporting) return;

        foreach (var document in DocumentsHolding(@event.AggregateId))
        {
            foreach (var cellGrid in document.CellGrids)
            {
                UpdateGraphColumnVersionInCellGrid(cellGrid, @event.AggregateId, @event.VersionNumber);
                UpdateGraphVersionInCellGrid(cellGrid, @event.AggregateId, @event.VersionNumber);
            }

            await _writer.UpsertAsync(document).ConfigureAwait(false);
        }
    }

    private async Task UpdateGraphsAsync(IAggregateEvent @event, Action<Contract.Contexts.ExperimentContext.Queries.CellGrids.CellGridGraph> update)
    {
        if (IsImporting) return;

        foreach (var document in DocumentsHolding(@event.AggregateId))
        {
            foreach (var graph in document.CellGrids.SelectMany(cellGrid => cellGrid.GridGraphColumns)
                         .SelectMany(column => column.GridGraphs).Where(graph => graph.GridGraphId == @event.AggregateId))
            {
                update(graph);
                graph.VersionNumber = @event.VersionNumber;
            }

            await _writer.UpsertAsync(document).ConfigureAwait(false);
        }
    }

    private List<ExperimentCellGrid> DocumentsHolding(Guid graphOrColumnId) =>
        _reader.Get().AsEnumerable()
            .Where(document => document.CellGrids.SelectMany(cellGrid => cellGrid.GridGraphColumns)
                .Any(column => column.GridGraphColumnId == graphOrColumnId || column.GridGraphs.Any(graph => graph.GridGraphId == graphOrColumnId)))
            .ToList();
}
