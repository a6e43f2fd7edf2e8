/*
 * Queues commands asynchronously; adding is the only operation it offers.
 */
namespace SollaRix.Server.Contract.Infrastructure.Commands; 

public interface ICommandQueue
{
	Task AddCommandAsync(ICommand command);
}
