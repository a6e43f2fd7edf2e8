/*
 * Query response listing build history entries as ICellBuildHistory events.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsBuildHistory;

public class CellBuildHistory : ResponseBase
{
    public CellBuildHistory(Guid responseId, long versionNumber) : base(
        responseId,
        versionNumber)
    {
    }

    /// <summary>
    /// Starts as an empty list, so events can be added or enumerated without a null check.
    /// </summary>
    public IList<ICellBuildHistory> Events { get; set; } = new List<ICellBuildHistory>();
}
