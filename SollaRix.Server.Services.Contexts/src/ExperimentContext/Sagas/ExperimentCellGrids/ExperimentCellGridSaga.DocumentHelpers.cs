/*
 * Supplies helpers for the saga that keeps an ExperimentCellGrid document per response: it finds
 * cells by grid column, graph and series, picks the measurement a series should read, creates or
 * fetches the document, and maps plot types. CreateDocument must run before GetDocument can find a
 * document for that response id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellGrids;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCellGrids;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs;
using Graph = SollaRix.Server.Contract.Notification.Graph;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentCellGrids {
  public partial class ExperimentCellGridSaga : SagaBase {
    /// <summary>
    /// Filters only as deep as the leading non-default ids reach. With a column id set and graphId
    /// default, seriesId is ignored. A cell id is returned once per matching column, graph or
    /// series, so it can repeat, and grids with no columns yield nothing.
    /// </summary>
    List<Guid> GetExperimentCellIds(ExperimentCellGrid document, Guid graphColumnId = default, Guid graphId = default, Guid seriesId = default) {
      var columns = document.CellGrids.SelectMany(grid => grid.GridGraphColumns, (grid, column) => new { grid.ExperimentCellId, column });
      if (graphColumnId == default) return columns.Select(item => item.ExperimentCellId).ToList();
      if (graphId == default) return columns.Where(item => item.column.GridGraphColumnId == graphColumnId)
        .Select(item => item.ExperimentCellId).ToList();
      if (seriesId == default) return columns.SelectMany(item => item.column.GridGraphs, (gridColumn, graph) => new {
        gridColumn.ExperimentCellId, gridColumn.column, graph
      }).Where(item => item.column.GridGraphColumnId == graphColumnId && item.graph.GridGraphId == graphId)
        .Select(item => item.ExperimentCellId).ToList();

      return columns.SelectMany(item => item.column.GridGraphs, (gridColumn, graph) => new {
        gridColumn.ExperimentCellId, gridColumn.column, graph
      }).SelectMany(item => item.graph.GridSeries, (gridColumn, series) => new {
          gridColumn.ExperimentCellId, gridColumn.column, gridColumn.graph, series
        })
        .Where(item => item.column.GridGraphColumnId == graphColumnId && item.graph.GridGraphId == graphId &&
                       item.series.GridSeriesId == seriesId).Select(item => item.ExperimentCellId).ToList();
    }

    Guid ResolveMeasurementForCellGridSeries(Guid originMeasurementId, Guid fieldListId, Dictionary<Guid, StartedMeasurementInfo> startedMeasurements) {
      // When nothing matches, the default pair has a null Value, which sends control to the origin
      // fallback. If several match, dictionary enumeration order decides.
      var source = startedMeasurements
        .FirstOrDefault(x => x.Value.FieldListId == fieldListId);
      
      if (source.Value != null)
        return source.Value.MeasurementId;

      return originMeasurementId;
    }

    ExperimentCellGrid CreateDocument(Guid responseId) {
      // Rejects a second document for the same response, so the Single lookup in GetDocument stays
      // valid.
      if (_reader.Get().Any(cg => cg.ResponseId == responseId))
        throw new InvalidDataException($"ExperimentId:{responseId} already present in ExperimentCellGrid!");

      // A new document starts with 0 and with chart sync and auto scroll both on.
      return new ExperimentCellGrid(responseId, 0,
        new ExperimentCellGridSettings {IsSyncCharts = true, IsAutoScroll = true});
    }

    /// <summary>
    /// Throws when no document or more than one document matches.
    /// </summary>
    ExperimentCellGrid GetDocument(Guid responseId) => _reader.Get().Single(cg => cg.ResponseId == responseId);

    bool IsExperimentUnrelated(Guid experimentId) {
      // An empty Guid marks an experiment as unrelated.
      return experimentId == default;
    }

    Graph.PlotType ToPlotType(PlotType plotType) {
      // Any value outside the four mapped cases throws instead of mapping silently.
      return plotType switch {
        PlotType.Point => Graph.PlotType.Point,
        PlotType.Line => Graph.PlotType.Line,
        PlotType.PointAndLine => Graph.PlotType.PointAndLine,
        PlotType.Auto => Graph.PlotType.Auto,
        _ => throw new ArgumentOutOfRangeException(nameof(plotType), plotType, null)
      };
    }
  }
}
