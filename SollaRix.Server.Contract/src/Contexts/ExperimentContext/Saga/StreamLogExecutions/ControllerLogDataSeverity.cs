/*
 * Severity of controller log data, with values 1, 2 and 4, so zero is not a member.
 */
namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Saga.StreamLogExecutions;

public enum ControllerLogDataSeverity
{
	Information = 1,
	Warning = 2,
	Error = 4 
}
