/*
 * Query for one cells composition by experiment and cell group; CorrelationId is init-only and
 * fixed once the query is built.
 */
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using System;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsCompositions;

public class GetSingleCellsCompositionQuery : IQuery
{
    public Guid ExperimentId { get; set; }
    public Guid CellGroupId { get; set; }
    public Guid CorrelationId { get; init; }
}
