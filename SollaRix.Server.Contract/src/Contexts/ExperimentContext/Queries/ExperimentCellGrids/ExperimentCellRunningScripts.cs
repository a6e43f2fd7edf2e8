/*
 * Query response mapping each experiment cell id to the index of its running script.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCellGrids;

public class ExperimentCellRunningScripts : ResponseBase
{
    /// <summary>
    /// Starts as an empty dictionary; each cell id can appear only once because dictionary keys are
    /// unique.
    /// </summary>
    public Dictionary<Guid, int> ExperimentCellIdRunningScriptIdx { get; set; } = new();

    public ExperimentCellRunningScripts(Guid responseId, long versionNumber) : base(responseId, versionNumber)
    {
    }
}
