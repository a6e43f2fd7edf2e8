/*
 * Command carrying one log level; if Level is left out, it holds the enum's zero value.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Systems.Contract.Logs;

[EntityInformation(Name = "System")]
public class SetLogLevelCommand: BaseCommand
{
    public LogLevel Level { get; init; }
}
