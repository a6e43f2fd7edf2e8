/*
 * Pairs an experiment id with a status-filter flag as a query context.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract.Requests
{
    public record struct ExperimentQueryContext(Guid ExperimentId, bool StatusFilter) : IQueryContext;
}
