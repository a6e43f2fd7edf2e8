/*
 * Query that fetches a single output log line by an optional log item id.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.ScriptLogs;

[EntityInformation(Name = "ScriptExecutionOutput")]
public class GetOutputLogItemQuery : ISubscribableSingleQuery<OutputLogLine>
{
    public Guid? LogItemId { get; init; }
}
