/*
 * Filtered query for cell assignments, scoped by experiment and cell group ids on top of
 * GetFilteredQuery.
 */
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using System;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsAssignment;

public class GetCellsAssignmentQuery : GetFilteredQuery
{
    public Guid ExperimentId { get; set; }
    public Guid CellGroupId { get; set; }
}
