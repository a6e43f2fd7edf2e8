/*
 * Query response that holds a single integer name counter; the constructor passes only the
 * response id and version to ResponseBase.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentNames;

public class ExperimentCounter : ResponseBase
{
    public ExperimentCounter(Guid responseId, long versionNumber) : base(responseId, versionNumber)
    {
    }

    public int NameCounter { get; set; }
}
