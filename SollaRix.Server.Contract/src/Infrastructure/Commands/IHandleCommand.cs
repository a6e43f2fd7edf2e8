/*
 * Contravariant command handler: a handler for a base command also serves derived commands.
 */
namespace SollaRix.Server.Contract.Infrastructure.Commands;

public interface IHandleCommand<in T> where T : ICommand
{
	Task<CommandResult> HandleAsync(T command);
}
