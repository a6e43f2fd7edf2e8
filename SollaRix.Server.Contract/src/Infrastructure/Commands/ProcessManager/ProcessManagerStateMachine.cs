
/*
 * Trigger commands and states of the process manager state machine, including compensation and
 * rollback.
 */
namespace SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager;

public enum ProcessManagerStateMachineCommand
{
	Execute,
	ExecuteFailed
}

public enum ProcessManagerStateMachineStates
{
	Idle,
	Executing,
	Compensating,
	RolledBack,
	Sucessful,
	Failed
}
