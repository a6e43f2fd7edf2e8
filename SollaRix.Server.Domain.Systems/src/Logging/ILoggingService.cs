using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Systems.Contract.Logs;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Server.SSHScriptRunner;

namespace SollaRix.Server.Domain.Systems.Logging;

/// <summary>
/// Reads and sets the log level and hands out the server's and the host's log files.
/// </summary>
public interface ILoggingService :
    ISingleQueryHandler<GetLogLevelQuery, string>,
    ICommandHandler<SetLogLevelCommand>,
    ISingleQueryHandler<GetLastLogsQuery, FileQueryResult>,
    ISingleQueryHandler<SSHFileQuery, SSHFileResponse>;
