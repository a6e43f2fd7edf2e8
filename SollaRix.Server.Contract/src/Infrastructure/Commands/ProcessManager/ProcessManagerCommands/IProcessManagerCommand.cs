/*
 * Step of a process manager: its kind, its command result, and a run that reports success.
 */
namespace SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager.ProcessManagerCommands
{
    public interface IProcessManagerCommand
    {
        ProcessManagerCommandType CommandType { get; }
        CommandResult Result { get; set; }
        Task<bool> ExecuteAsync();
    }
}
