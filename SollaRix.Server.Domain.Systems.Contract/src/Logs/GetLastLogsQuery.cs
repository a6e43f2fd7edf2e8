using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Systems.Contract.Logs;

/// <summary>
/// The newest FileCount log files of the server as one zip file.
/// </summary>
[EntityInformation(Name = "System")]
public record GetLastLogsQuery : IFileQuery
{
    public int FileCount { get; init; } = 1;
}
