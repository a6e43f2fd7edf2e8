/*
 * Query response for one experiment's execution, holding its name, completion flag and cell
 * groups; the id and version go to the ResponseBase constructor, and CellGroups starts empty.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentExecutions;

public class ExperimentExecution : ResponseBase
{
    public IList<CellGroup> CellGroups { get; set; } = new List<CellGroup>();

    public ExperimentExecution(Guid responseId, long versionNumber) : base(responseId, versionNumber)
    {
    }

    public bool IsComplete { get; set; }
    public string ExperimentName { get; set; }
}
