/*
 * Long-running query that asks for the export of one experiment, chosen by name and tagged with a
 * correlation id.
 */
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentExports
{
    public record GetSingleExperimentExportQuery : ILongRunningQuery
    {
        public string ExperimentName { get; init; }

        public Guid CorrelationId { get; init; }
    }
}
