/*
 * Filtered query for experiment exports that adds no fields of its own; its constructor only calls
 * the parameterless GetFilteredQuery base.
 */
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentExports;

public class GetFilteredExperimentExportQuery : GetFilteredQuery
{
    public GetFilteredExperimentExportQuery()
    : base()
    { }
}
