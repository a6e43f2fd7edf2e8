/*
 * Filtered query that narrows composer results by experiment and cell group, adding both ids to
 * the GetFilteredQuery base.
 */
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentComposers;

public class GetComposerFilteredQuery : GetFilteredQuery
{
    public Guid ExperimentId { get; set; }

    public Guid CellGroupId { get; set; }
}
