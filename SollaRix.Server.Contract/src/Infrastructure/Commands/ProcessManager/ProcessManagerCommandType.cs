/*
 * Whether a process manager command makes a change or compensates one.
 */
namespace SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager;

public enum ProcessManagerCommandType
{
	Change,
	Compensation
}
