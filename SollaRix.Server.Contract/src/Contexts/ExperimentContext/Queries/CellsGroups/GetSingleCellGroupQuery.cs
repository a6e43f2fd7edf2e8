/*
 * Query for one cell group by experiment and cell group ids, carrying an init-only CorrelationId.
 */
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using System;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsGroups;

public class GetSingleCellGroupQuery : IQuery
{
    public Guid ExperimentId { get; set; }
    public Guid CellGroupId { get; set; }
    public Guid CorrelationId { get; init; }
}
