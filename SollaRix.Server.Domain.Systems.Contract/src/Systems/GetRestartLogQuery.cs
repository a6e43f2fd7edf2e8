using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Systems.Contract.Systems;

/// <summary>
/// Whether the last server restart succeeded, read from the restart script's log.
/// </summary>
[EntityInformation(Name = "System")]
public record GetRestartLogQuery : ISingleQuery<GetRestartLogResponse>;

public record GetRestartLogResponse(bool Success, string Message) : IServerDto;
