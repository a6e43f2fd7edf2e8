/*
 * Filtered query for cell assemblies that adds experiment and cell group ids to the base
 * GetFilteredQuery.
 */
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using System;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsAssembly;

public class GetCellAssemblyFilteredQuery : GetFilteredQuery
{
    public Guid ExperimentId { get; set; }

    public Guid CellGroupId { get; set; }
}
