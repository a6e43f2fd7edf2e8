/*
 * Keeps a saga's cell-grid data in the shared saga State and builds a state machine that starts in
 * the Created state. The ExperimentCellGrid setter writes the grids to State and then rebuilds
 * GridGraphColumns, a flattened grid/column/graph view. InitializeGridGraphColumns instead
 * flattens one level deeper, down to tag series. The constructor builds the states and events,
 * creates a passive machine from the CellGridUpdate definition, and initializes it before starting
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Appccelerate.StateMachine;
using Appccelerate.StateMachine.AsyncMachines;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellGrids;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCellGrids;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Requests.CellGrids;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentCellGrids.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentCellGrids.RequestMessages;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentCellGrids.States;
using SollaRix.Server.Services.Contexts.Shared.State;


namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentCellGrids
{
    /// <summary>
    /// Represents the implementation of ExperimentCellGrid long-polling saga.
    /// </summary>
    /// <seealso cref="SollaRix.Server.Contract.Infrastructure.Subscriptions.SagaBase" />
    public partial class ExperimentCellGridSaga : SagaBase
    {

        /// <summary>
        /// Builds one item per grid, column, graph and tag-series combination, with all four kept
        /// as named members; graphs that have no tag series drop out.
        /// </summary>
        public void InitializeGridGraphColumns()
        {
            // For example, one grid with 2 columns of 3 graphs, each graph holding 2 tag series,
            // gives 2 × 3 × 2 = 12 items. The LINQ query is deferred, so it runs again each time
            // the result is enumerated.
            GridGraphColumns = ExperimentCellGrid.SelectMany(grid => grid.GridGraphColumns, (grid, column) => new { grid, column })
                                                 .SelectMany(gridColumn => gridColumn.column.GridGraphs, (gridColumn, graph) => new { gridColumn.grid, gridColumn.column, graph })
                                                 .SelectMany(ggr => ggr.graph.CellGridGraphTagSeries, (ggr, cggts) => new { ggr.grid, ggr.column, ggr.graph, cggts });
        }

        /// <summary>
        /// Stops at the graph level, so the same example gives 6 items. The ExperimentCellGrid
        /// setter calls this, so any assignment there replaces a tag-series view built by
        /// InitializeGridGraphColumns.
        /// </summary>
        public void UpdateGridGraphColumns()
        {
            GridGraphColumns = ExperimentCellGrid.SelectMany(grid => grid.GridGraphColumns, (grid, column) => new { grid, column })
                                                 .SelectMany(gridColumn => gridColumn.column.GridGraphs, (gridColumn, graph) => new { gridColumn.grid, gridColumn.column, graph });
        }

        /// <summary>
        /// Holds anonymous-type items, so callers read members such as grid, column, graph or cggts
        /// through dynamic binding, and a missing member fails only at runtime.
        /// </summary>
        public IEnumerable<dynamic> GridGraphColumns { get; set; }

        /// <summary>
        /// Represents State Machine events of the saga.
        /// </summary>
        public ExperimentCellGridEvents Events { get; init; }

        /// <summary>
        /// Represents State Machine states.
        /// </summary>
        public CellGridUpdateStates States { get; init; }

        public IStateMachine<CellGridUpdateStates.EState, ExperimentCellGridEvents.EEvent> Machine { get; init; }

        /// <summary>
        /// Gets or sets the experiment identifier.
        /// </summary>
        /// <value>
        /// The experiment identifier.
        /// </value>
        public Guid ExperimentId { get; set; }

        /// <summary>
        /// Gets or sets the Cell Grid status.
        /// </summary>
        /// <value>
        /// The Cell Grid status.
        /// </value>
        public IEnumerable<ExperimentCellGrid> ExperimentCellGrid
        {
            // The value lives in the saga State rather than a field, and is looked up by the
            // requested type.
            get => State.CellGridGet<IEnumerable<ExperimentCellGrid>>();
            set 
            {
                State.CellGridSet(value);
                // This runs after the State write, so the rebuilt query reads the new grids.
                UpdateGridGraphColumns();
            }
        }

        /// <summary>
        /// Gets or sets cell grid graphs requests.
        /// </summary>
        /// <value>
        /// The cell grid graphs.
        /// </value>
        public IEnumerable<(ExperimentCellGrid experimentCellGrid, CellGrid cellGrid, CellGridGraphColumn column, CommandMessages.GetCellGridGraphLiveDataAsyncRequest request)> CellGridGraphRequests
        {
            // The tuples link each live-data request to the experiment grid, cell grid and column
            // it was built for.
            get => State.CellGridGet<IEnumerable<(ExperimentCellGrid experimentCellGrid, CellGrid cellGrid, CellGridGraphColumn column, CommandMessages.GetCellGridGraphLiveDataAsyncRequest request)>>(); 
            set => State.CellGridSet(value); 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExperimentCellGridSaga"/> class.
        /// </summary>
        public ExperimentCellGridSaga()
        {
            PollRequest = new ExperimentCellGridRequests();

            States = new CellGridUpdateStates();
            
            var definition = States.CellGridUpdate();

            Events = new ExperimentCellGridEvents();

            // A passive machine handles each fired event on the caller's thread and does not use a
            // worker queue.
            Machine = definition.CreatePassiveStateMachine();
            
            // The owner is set only when Actor is already available. Otherwise the machine has no
            // owner.
            if(Actor != null)
                Machine.Owner = Actor;

            // Initialize must come before Start, so the machine enters Created when it starts.
            Machine.Initialize(CellGridUpdateStates.EState.Created);
            Machine.Start();
        }
    }
}
