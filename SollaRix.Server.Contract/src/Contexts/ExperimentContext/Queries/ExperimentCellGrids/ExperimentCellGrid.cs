/*
 * Query response collecting an experiment's CellGrid entries together with the grid's display
 * settings.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellGrids;
using SollaRix.Server.Contract.Infrastructure.Queries;
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCellGrids;

public class ExperimentCellGrid : ResponseBase
{
    /// <summary>
    /// Starts empty, never null, and is filled after construction; only Settings comes through the
    /// constructor.
    /// </summary>
    public List<CellGrid> CellGrids { get; set; } = new List<CellGrid>();
    public ExperimentCellGridSettings Settings { get; set; }

    public ExperimentCellGrid(Guid responseId, long versionNumber, ExperimentCellGridSettings settings)
        : base(responseId, versionNumber)
    {
        Settings = settings;
    }
}
