/*
 * Read-model response describing client configuration: module path, on/off switches and connection
 * or path details for console, AMQP and file logging, the minimum log level, and the client
 * version and build date.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings;

namespace SollaRix.Server.Services.Contexts.SystemContext.Queries.ClientSettings;

public class ClientSettings : ResponseBase
{
    /// <summary>
    /// Only id and version go through the constructor; every other property is set afterwards.
    /// </summary>
    public ClientSettings(Guid responseId, long versionNumber) : base(responseId, versionNumber)
    {
    }

    public string ModulePath { get; set; }

    public bool LogToConsoleIsActive { get; set; }
    
    public bool LogToAmqpIsActive { get; set; }
    public string LogToAmqpHostName { get; set; }
    public string LogToAmqpPassword { get; set; }
    public string LogToAmqpUsername { get; set; }

    public bool LogToFileIsActive { get; set; }
    public string LogToFilePath { get; set; }

    public SerilogLogEventLevelEnum LogEventLevel { get; set; }
    public Version ClientVersion { get; set; }
    public DateTimeOffset ClientBuildDate { get; set; }
}
