/*
 * Handles server restart commands and answers the query for the restart log.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Systems.Contract.Systems;

namespace SollaRix.Server.Domain.Systems.ServerRestart;

public interface IServerRestartService :
    ICommandHandler<ServerRestartCommand>,
    ISingleQueryHandler<GetRestartLogQuery, GetRestartLogResponse>;
