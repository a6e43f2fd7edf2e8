/*
 * Gathers outputs of interest, each named by script execution, file name and starting line.
 */
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Domain.Controller.Runtime.CrossDomain;

public record MapOverviewsResult
{
    /// <summary>
    /// Created with the record, so it starts empty rather than null and is filled in place.
    /// </summary>
    public List<MapOverviewsResultOutput> InterestedInOutputs { get; } = new();
}

public record struct MapOverviewsResultOutput(Guid ScriptExecutionId, string FileName, long FromLineNo);
