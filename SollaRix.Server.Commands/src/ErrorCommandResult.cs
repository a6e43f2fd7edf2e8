using SollaRix.Server.Commands.Contract;

namespace SollaRix.Server.Commands;

public partial class ErrorCommandResult : ICommandResult
{
}
