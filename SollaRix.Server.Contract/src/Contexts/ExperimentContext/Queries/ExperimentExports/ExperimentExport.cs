/*
 * Query response that names an exported experiment and records when it was created.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentExports;

public class ExperimentExport : ResponseBase
{
    public ExperimentExport(
        Guid responseId,
        long versionNumber,
        string experimentName,
        DateTimeOffset created) : base(responseId, versionNumber)
    {
        ExperimentName = experimentName;
        Created = created;
    }

    public string ExperimentName { get; set; }
    public DateTimeOffset Created { get; set; }

    /// <summary>
    /// The constructor does not set ErrorMessage, so it stays null until it is assigned after
    /// construction.
    /// </summary>
    public string ErrorMessage { get; set; }
}
