/*
 * Subscribable query that resolves a script execution's single-cell data view and returns only its
 * ID, wrapped in DataViewResolveResult.
 */
using System;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.DataViews;

public record DataViewResolveResult : IServerDto
{
    public Guid DataViewId { get; init; }

    public DataViewResolveResult(Guid DataViewId)
    {
        this.DataViewId = DataViewId;
    }

    /// <summary>
    /// Gives the same out-parameter access to DataViewId that the explicit constructor takes in.
    /// </summary>
    public void Deconstruct(out Guid DataViewId)
    {
        DataViewId = this.DataViewId;
    }
}

[EntityInformation(Name = "DataView")]
public record GetSingleCellDataViewForScriptExecutionQuery : ISubscribableSingleQuery<DataViewResolveResult>
{
    public required Guid ScriptExecutionId { get; init; }

    /// <summary>
    /// Returns true for any context, so no notification is filtered out.
    /// </summary>
    public bool IsInterestedIn(IQueryContext context)
    {
        return true;
    }
}
