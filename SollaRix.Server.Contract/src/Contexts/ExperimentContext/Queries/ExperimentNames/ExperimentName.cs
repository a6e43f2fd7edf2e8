/*
 * Query response that pairs an experiment name with its RefId; both stay null until set, because
 * the constructor only fills the base.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentNames;

public class ExperimentName : ResponseBase
{
    public ExperimentName(Guid responseId, long versionNumber) : base(responseId, versionNumber)
    {
    }

    public string Name { get; set; }

    public string RefId { get; set; }
}
