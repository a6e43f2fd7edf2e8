using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.Outputs;

/// <summary>
/// Queries a script execution's output line from a file, "Output.txt" by default, optionally at a
/// given time.
/// </summary>
[EntityInformation(Name = "ScriptExecutionOutput")]
public class GetOutputLineQuery : ISubscribableSingleQuery<GetOutputLineResult>
{
    public Guid? ScriptExecutionId { get; init; }
    public string FileName { get; init; } = "Output.txt";
    public double? Time { get; init; }

    /// <summary>
    /// Every context counts as relevant to this query.
    /// </summary>
    public bool IsInterestedIn(IQueryContext context)
    {
        return true;
    }
}
