/*
 * Plain container for script, step and loop counters plus ElapsedTime, referenced by CellGrid's
 * CellGridData property.
 */
using System;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellGrids;

public class CellGridData
{
    public int NumberOfScripts { get; set; }

    public int NumberOfSteps { get; set; }

    public int LoopNumber { get; set; }

    public Guid ElapsedTime { get; set; }
}
