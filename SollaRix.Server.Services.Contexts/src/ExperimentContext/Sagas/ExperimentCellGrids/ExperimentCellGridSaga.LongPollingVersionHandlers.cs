/*
 * Turns graph, series, measurement and experiment events into commands that keep experiment cell
 * grids in step with the graphs they copy. Each handler asks MediatorService for current read
 * models for the event's tenant, mostly every non-deleted CellGrid. It then picks the grid,
 * column, graph or series the event's ids point at and sends one command per match, each stamped
 * with SubscriptionId. The handlers keep no state between calls beyond the shared MediatorService
 * and SubscriptionId. Order matters twice: column commands go out before the grid command that
 * lists their ids, and a data channel binding goes out before the series update that refers to its
 * id.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ConfigContext.Aggregates.Experiments.Events;
using SollaRix.Server.Contract.Contexts.ConfigContext.ReadOnlyQueries.ExperimentStartSignals;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregates.ExperimentCells.Commands;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregates.ExperimentCells.Events;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregates.Graphs.Events;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Commands.ExperimentCells;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellGrids;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.DataArrays;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.DataValues;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCellActProcedures;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCellGrids;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Contexts.TestContext.Aggregates.Compositions.Specifications;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Infrastructure.Services.RedisMessageQueue.Extensions;
using SollaRix.Server.Infrastructure.Services.RedisMessageQueue.Interfaces;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentCells.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Events;
using SollaRix.Server.Services.Contexts.ConfigContext.Aggregates.Experiments.Events;
using MediatR;
using static SollaRix.Server.Contract.Constants;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentCellGrids
{
    /// <summary>
    /// Each public On method handles one event type, and every command it sends is built fresh from
    /// the event plus whatever the queries return at that moment.
    /// </summary>
    public class ExperimentCellGridSaga : SagaBase
    {
        //compose event to command , CreateExperimentCellGrid
        public async Task On(CellGridCreated @event)
        {
            //if creating grid for exp cell graphs
            if (@event.Cell.GraphId == null) return;

            //get graph and all clones
            var graph = await MediatorService.RequestAsync(new GetQuery<Graph>(new QueryParams { TenantId = @event.TenantId }) { Id = @event.Cell.GraphId.Value });
            // Other graphs built from the same GraphDefinitionId are fetched with a predicate
            // script that embeds that id as a Guid.Parse literal; the Where step drops any entry
            // that compares equal to the graph loaded above.
            var graphClones = (await MediatorService.RequestAsync(new GetQuery<Graph[]>(new QueryParams { TenantId = @event.TenantId }) { PredicateScript = $"g => g.GraphDefinitionId == Guid.Parse(\"{graph.GraphDefinitionId}\")" })).Where(x => x != graph).ToArray();

            //create commands
            var columnsCommands = graph.GraphColumns.Select(column => new CreateGridGraphColumnForExperimentCell { TenantId = @event.TenantId, Id = Guid.NewGuid(), GraphColumnId = column.GraphColumnId }).ToArray();
            // The grid takes its Id from the event's cell, so the grid id is chosen when the cell
            // is created rather than here, and ExperimentCellId comes from the event's LastPartId.
            var cmd = new CreateExperimentCellGrid { GridGraphClonesIds = graphClones.Select(x => x.GraphId).ToArray(), GridGraphColumnsIds = columnsCommands.Select(x => x.Id).ToArray(), TenantId = @event.TenantId, Id = @event.Cell.ExperimentCellGridId, ExperimentCellId = @event.LastPartId, GraphId = @event.Cell.GraphId.Value, SubscriptionId = SubscriptionId.ToString() };

            //send commands
            foreach (var createCommand in columnsCommands)
            {
                // Each column command is awaited before the next one is sent, so the columns are
                // created one after another.
                await MediatorService.Send(createCommand);
            }
            // The grid command is sent only after every column command, because
            // GridGraphColumnsIds refers to the columns those commands create.
            await MediatorService.Send(cmd);
        }

        /// <summary>
        /// The event's AggregateId is the GridGraphId to look for, and the new
        /// RedisSubscriptionChannel comes from the event's Channel.
        /// </summary>
        public async Task On(GraphLayoutChanged @event)
        {
            //find grids for new layout
            var cellGrids = await MediatorService.RequestAsync(new GetQuery<CellGrid[]>(new QueryParams { TenantId = @event.TenantId }) { PredicateScript = $"x => !x.IsDeleted" });
            // Only grids that hold a grid graph with the event's id in at least one column are
            // kept, so the First calls in the loop below always find a match.
            var grids = cellGrids.Where(cg =>
                cg.GridGraphColumns.Any(c => c.GridGraphs.Any(g => g.GridGraphId == @event.AggregateId))).ToArray();

            // One update goes out per grid; if a grid holds the same graph id in several columns,
            // only the first matching column and graph are updated.
            foreach (var grid in grids)
            {
                //find graph columns for new layout
                var graphColumn = grid.GridGraphColumns.First(c => c.GridGraphs.Any(g => g.GridGraphId == @event.AggregateId));
                var graph = graphColumn.GridGraphs.First(g => g.GridGraphId == @event.AggregateId);

                //command to set new graph layout
                var cmd = new UpdateGridGraphSubscription { TenantId = @event.TenantId, Id = graph.GridGraphId, GridGraphColumnId = graphColumn.GridGraphColumnId, RedisSubscriptionChannel = @event.Channel, SubscriptionId = SubscriptionId.ToString(), GraphId = @event.Id };

                //send command to selected graph in grid
                await MediatorService.Send(cmd);
            }
        }

        /// <summary>
        /// A match needs both the column id and the graph id from the event, but the name is
        /// written to the whole CellGrid rather than to the graph.
        /// </summary>
        public async Task On(GraphRenamed @event)
        {
            //find grids for new layout
            var cellGrids = await MediatorService.RequestAsync(new GetQuery<CellGrid[]>(new QueryParams { TenantId = @event.TenantId}) { PredicateScript = $"x => !x.IsDeleted" });
            // The grid, column and graph triples are flattened so that one filter can test column
            // and graph ids together; a grid with two matching pairs appears twice and is renamed
            // twice with the same title.
            var grids = cellGrids.SelectMany(x => x.GridGraphColumns.SelectMany(c => c.GridGraphs.Select(g => new { grid = x, column = c, graph = g })))
                .Where(item => item.column.GridGraphColumnId == @event.GraphColumnId && item.graph.GridGraphId == @event.AggregateId);


            //command to set new grid name
            foreach (var grid in grids)
            {
                // The grid is addressed by CellGridId, and the new name is the event's Title.
                var cmd = new SetCellGridName { TenantId = @event.TenantId, Id = grid.grid.CellGridId, Name = @event.Title, SubscriptionId = SubscriptionId.ToString() };
                await MediatorService.Send(cmd);
            }
        }

        /// <summary>
        /// Unlike the other series handlers, this one matches on the graph id alone, with no column
        /// check, so every grid graph carrying the event's AggregateId gets the new series.
        /// </summary>
        public async Task On(SeriesCreated @event)
        {
            //find grids for new layout
            var cellGrids = await MediatorService.RequestAsync(new GetQuery<CellGrid[]>(new QueryParams { TenantId = @event.TenantId }) { PredicateScript = $"x => !x.IsDeleted" });
            var grids = cellGrids.SelectMany(x => x.GridGraphColumns.SelectMany(c => c.GridGraphs.Select(g => new { grid = x, column = c, graph = g })))
                .Where(item => item.graph.GridGraphId == @event.AggregateId);

            //command for create clone series
            foreach (var grid in grids)
            {
                // Each added series gets a new Id, while SeriesId links it to the event's series.
                var cmd = new AddGridGraphSeries { TenantId = @event.TenantId, Id= Guid.NewGuid(), GridGraphId = grid.graph.GridGraphId, SeriesId = @event.Id, SubscriptionId = SubscriptionId.ToString() };
                await MediatorService.Send(cmd);
            }
        }

        /// <summary>
        /// Matches are found at series level, and a match needs the column, graph and series ids
        /// from the event.
        /// </summary>
        public async Task On(SeriesColorChanged @event)
        {
            //find grids for new layout
            var cellGrids = await MediatorService.RequestAsync(new GetQuery<CellGrid[]>(new QueryParams { TenantId = @event.TenantId }) { PredicateScript = $"x => !x.IsDeleted" });
            // Flattening to grid, column, graph and series keeps all four levels at hand for the
            // command, which needs the graph id and the existing series binding.
            var grids = cellGrids.SelectMany(x => x.GridGraphColumns.SelectMany(c => c.GridGraphs.SelectMany(g => g.GridSeries.Select(s => new { grid = x, column = c, graph = g, series = s }))))
                .Where(item => item.column.GridGraphColumnId == @event.GraphColumnId && item.graph.GridGraphId == @event.AggregateId && item.series.GridSeriesId == @event.SeriesId);

            //command for update series 
            foreach (var grid in grids)
            {
                // Only Color is set here; the existing BindingId is carried over so the update
                // does not lose the series binding.
                var cmd = new UpdateGridGraphSeries { TenantId = @event.TenantId, Id = grid.series.GridSeriesId, GridGraphId = grid.graph.GridGraphId, Color = @event.Color, SubscriptionId = SubscriptionId.ToString(), BindingId = grid.series.BindingId };
                await MediatorService.Send(cmd);
            }
        }

        /// <summary>
        /// Finds series the same way as the colour handler, but changes the plot type instead.
        /// </summary>
        public async Task On(SeriesPlotTypeChanged @event)
        {
            //find grids for new layout
            var cellGrids = await MediatorService.RequestAsync(new GetQuery<CellGrid[]>(new QueryParams { TenantId = @event.TenantId }) { PredicateScript = $"x => !x.IsDeleted" });
            var grids = cellGrids.SelectMany(x => x.GridGraphColumns.SelectMany(c => c.GridGraphs.SelectMany(g => g.GridSeries.Select(s => new { grid = x, column = c, graph = g, series = s }))))
                .Where(item => item.column.GridGraphColumnId == @event.GraphColumnId && item.graph.GridGraphId == @event.AggregateId && item.series.GridSeriesId == @event.SeriesId);

            //command for update series 
            foreach (var grid in grids)
            {
                // Same command as the colour update with PlotType set in place of Color, again
                // keeping the series' BindingId.
                var cmd = new UpdateGridGraphSeries { TenantId = @event.TenantId, Id = grid.series.GridSeriesId, GridGraphId = grid.graph.GridGraphId, PlotType = @event.PlotType, SubscriptionId = SubscriptionId.ToString(), BindingId = grid.series.BindingId };
                await MediatorService.Send(cmd);
            }
        }

        /// <summary>
        /// Series are matched on the same column, graph and series ids as the update handlers
        /// before being deleted.
        /// </summary>
        public async Task On(SeriesDeleted @event)
        {
            //find grids for new layout
            var cellGrids = await MediatorService.RequestAsync(new GetQuery<CellGrid[]>(new QueryParams { TenantId = @event.TenantId }) { PredicateScript = $"x => !x.IsDeleted" });
            // The final Select copies the same four fields into a new object, so it leaves the
            // matched set unchanged.
            var grids = cellGrids.SelectMany(x => x.GridGraphColumns.SelectMany(c => c.GridGraphs.SelectMany(g => g.GridSeries.Select(s => new { grid = x, column = c, graph = g, series = s }))))
                .Where(item => item.column.GridGraphColumnId == @event.GraphColumnId && item.graph.GridGraphId == @event.AggregateId && item.series.GridSeriesId == @event.SeriesId)
                .Select(x => new { grid = x.grid, column = x.column, graph = x.graph, series = x.series });

            //command for delete series
            foreach (var grid in grids)
            {
                // The delete is addressed by the grid series id together with its owning grid
                // graph id.
                var cmd = new DeleteGridGraphSeries { TenantId = @event.TenantId, Id = grid.series.GridSeriesId, GridGraphId = grid.graph.GridGraphId, SubscriptionId = SubscriptionId.ToString() };
                await MediatorService.Send(cmd);
            }
        }

        /// <summary>
        /// Uses the first non-deleted grid whose ExperimentCellId equals the event's AggregateId,
        /// so a second grid for the same cell is never touched.
        /// </summary>
        public async Task On(MeasurementToCellAdded @event)
        {
            //find cell grids with appropriate columns
            var cellGrid = (await MediatorService.RequestAsync(new GetQuery<CellGrid[]>(new QueryParams { TenantId = @event.TenantId }) { PredicateScript = $"x => !x.IsDeleted" })).FirstOrDefault(item => item.ExperimentCellId == @event.AggregateId);
            // A cell that has no grid yet is ignored without error.
            if (cellGrid == null) return;
            var gridColumn = cellGrid.GridGraphColumns.FirstOrDefault(item => item.ComposerId == @event.ComposerId);
            // The column is chosen by ComposerId and the handler returns if none matches; the
            // command built next uses Single, which throws unless exactly one pointer binding
            // names this composer.
            if(gridColumn == null)return;

            //command to set binding for given column (by graphColumnId)
            var cmd = new UpdateGridGraphColumnForExperimentCell { TenantId = @event.TenantId, Id = gridColumn.GridGraphColumnId, BindingPointer = @event.PointerBindings.Single(x => x.Composer == @event.ComposerId).Pointer, SubscriptionId = SubscriptionId.ToString() };
            // The binding pointer is stored on the column first, and the loop below then reads
            // series pointers back from that same command object.
            await MediatorService.Send(cmd);

            //create command for create/update binding variables to series pointer and supplement
            foreach (var series in cmd.BindingPointer.Collection.Where(x => x.Suplement != null).SelectMany(x => x.Collection).Where(x => x.Indexers.Length == 2))
            {
                // Only nested pointers from entries that have a Suplement and exactly two indexers
                // are bound; with indexers [a, b], the binding gets the pairs (Pointer, a) and
                // (Pointer, b).
                var channelBinding = new SetExperimentCellDataChannelBinding { Id = Guid.NewGuid(), TenantId = @event.TenantId, HostedExperimentCellDataChannelId = @event.DataChannelId, PointerKeyBindings = new[] { new StringValue(series.Pointer, series.Indexers[0].Value), new StringValue(series.Pointer, series.Indexers[1].Value) } };
                // The binding is sent before the series update because that update carries this
                // binding's Id.
                await MediatorService.Send(channelBinding);

                //update binding variable custom id to gridGraphId
                var cmd2 = new UpdateGridGraphSeries { TenantId = @event.TenantId, Id = series.Guid, BindingId = channelBinding.Id.AsGuid(), SubscriptionId = SubscriptionId.ToString() };
                // series.Guid names the grid series to update, and the binding id is copied into
                // the series' BindingId.
                await MediatorService.Send(cmd2);
            }
        }

        #region CellGrouping

        /// <summary>
        /// Apart from this null check and its TenantId, the event adds nothing to the query, so
        /// every non-deleted experiment cell grid is loaded together with the nested paths listed
        /// in IncludePaths.
        /// </summary>
        public async Task On(ActCreated @event)
        {
            //any exp cells ? 
            if(@event.ExperimentCells == null) return;

            //create query for cell grids
            var filterCellGridsQuery = new FilterQuery<Models.ExperimentCellGrid>(new QueryParams { TenantId = @event.TenantId, PredicateScript = $"x => !x.IsDeleted", IncludePaths = new[] { "CellGrids.GridGraphColumns.GridGraphs.GridSeries", "ExperimentExecutionChannel", "ExperimentVersion.Model.Composers", "ExperimentVersion.Ports", "Measurements.Values.References[0].Pointer.Collection", "Measurements.Values.References[0].Reference.Pointer.Collection","Measurements.Values.References[0].Reference.ReferenceSuplementPointer.Collection", "ExperimentCells.DataChannels"} });

            //process query results
            await filterCellGridsQuery.HandleObservableAsync(x =>
            {
                // Each result batch from the observable query is walked, and each experiment cell
                // grid with its included data is handed to CreateExperimentCellGridHandler, which
                // builds the cell grids.
                foreach (var expCellGrid in x)
                {
                    //pass it as data containers to builder 
                    new CreateExperimentCellGridHandler(expCellGrid, MediatorService).CreateCellGrids();
                }
            }, onError =>
            {
                // Query errors are only written to the console.
                Console.WriteLine(onError);
            }, onCompleted =>
            {
                // The completion notice is also only written to the console.
                Console.WriteLine(onCompleted);
            });
        }

        #endregion CellGrouping

        #region Simulation Procedure

        //complete grid when experiment is finished
        public async Task On(ExperimentCompletedEvent @event)
        {
            // Start signals are picked by ExperimentId equal to the completed experiment's
            // AggregateId, and each one names an experiment cell whose grids must be completed.
            var experimentStartSignals = await MediatorService.RequestAsync(new GetQuery<Models.ExperimentStartSignal[]>(new QueryParams { TenantId = @event.TenantId }){ PredicateScript = $"x => x.ExperimentId == Guid.Parse(\"{@event.AggregateId}\")"});
            //for each start signal
            foreach (var experimentStart in experimentStartSignals)
            {
                // The cell id is embedded in the predicate script as a Guid.Parse literal, and
                // deleted grids are not filtered out here.
                var grids = await MediatorService.RequestAsync(new GetQuery<CellGrid[]>(new QueryParams { TenantId = @event.TenantId }){ PredicateScript = $"x => x.ExperimentCellId == Guid.Parse(\"{experimentStart.ExperimentCellId}\")"});
                // A grid holding 2 columns, each with 1 graph of 2 series, yields 4 binding id
                // strings in GridGraph.
                foreach (var grid in grids)
                {
                    //send command to complete cellGrid (all graphs)
                    var completeCommand = new CompleteCellGrid { TenantId = @event.TenantId, AggregateId = grid.CellGridId, GridGraph = grid.GridGraphColumns.SelectMany(x => x.GridGraphs.Select(g => g.GridSeries.Select(s => s.BindingId))).SelectMany(x => x).Select(x => x.ToString()).ToArray(), SubscriptionId = SubscriptionId.ToString() };
                    // Completion goes out grid by grid, and every completion is sent before any
                    // cell is unhosted below.
                    await MediatorService.Send(completeCommand);
                }
            }

            //get exectuon channel nad unbind cell from channel
            var execChannel = await MediatorService.RequestAsync(new GetQuery<ExperimentExecutionChannel>(new QueryParams { TenantId = @event.TenantId, IncludePaths = new []{"ExpressionCells.ExperimentCellChannelSource" }}){ Id = @event.ExperimentExecutionChannelId.Value});
            //send commands to unhost each expExecCell
            foreach (var cell in execChannel.ExpressionCells)
            {
                // The channel is loaded with ExpressionCells.ExperimentCellChannelSource included
                // so that each cell's data channel id can be read; reading
                // ExperimentExecutionChannelId.Value above throws when the event has no channel
                // id.
                var unhost = new UnhostExperimentCellChannelSource { TenantId = @event.TenantId, ExperimentExecutionChannelId = execChannel.ExperimentExecutionChannelId, ExperimentCellDataChannelId = cell.ExperimentCellChannelSource.ExperimentCellDataChannelId };
                // One unhost command goes out per cell that the channel hosts, each naming the
                // channel and the cell's data channel.
                await MediatorService.Send(unhost);
            }
        }

        /// <summary>
        /// Start signals are picked by ExperimentId equal to the event's AggregateId.
        /// </summary>
        public async Task On(ExperimentCellActProcedureChanged @event)
        {
            //pick starting signals for given experiment cell
            var experimentStartSignals = await MediatorService.RequestAsync(new GetQuery<Models.ExperimentStartSignal[]>(new QueryParams{TenantId = @event.TenantId}){PredicateScript = $"x => x.ExperimentId == Guid.Parse(\"{@event.AggregateId}\")"});

            // One command goes out per start signal, aimed at that signal's ExperimentCellId, so
            // an experiment with two started cells gets two updates.
            foreach (var experimentStart in experimentStartSignals)
            {
                //relate resolved procedure with experiment cell grid and capture changes
                var command = new UpdateCellGridEventProcedureVariables { TenantId = @event.TenantId, ExperimentCellActProcedureId = @event.ExperimentCellActProcedureId, RedisSubscriptionChannel = @event.Channel, SubscriptionId = SubscriptionId.ToString(), Id = experimentStart.ExperimentCellId};
                // The procedure id and the Redis channel from the event are attached to the cell
                // grid so that later procedure changes can be captured.
                await MediatorService.Send(command);
            }
        }

        #endregion Simulation Procedure
    }
}
