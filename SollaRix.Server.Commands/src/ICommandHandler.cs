/*
 * Command handlers act on a typed CommandContext; the resolver returns the handler for a command
 * type, or null.
 */
using SollaRix.Server.Commands.Contract;

namespace SollaRix.Server.Commands;

public interface ICommandHandlerResolver
{
    ICommandHandler<TCommand>? ResolveHandler<TCommand>() where TCommand : ICommand;
}

public interface ICommandHandler<TCommand>
	where TCommand : ICommand
{
	/// <summary>
	/// Executes the command
	/// </summary>
	Task<ICommandResult> HandleAsync(CommandContext<TCommand> context);
}
