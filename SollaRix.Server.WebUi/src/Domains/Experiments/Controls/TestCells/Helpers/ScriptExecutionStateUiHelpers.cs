/*
 * Turns a ScriptExecutionState into the icon, display label and CSS class used to show script
 * status. The three methods are independent, stateless lookups, each with a fallback for any value
 * it does not list.
 */
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.WebUi.Shared.Icons;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.TestCells.Helpers;

public class ScriptExecutionStateUiHelpers
{
	/// <summary>
	/// Running, Paused and Stopped use the solid icon variant through MakeSolid. Any state not
	/// listed here falls back to ArrowProgress.
	/// </summary>
	public static FontAwesomeIcon GetIcon(ScriptExecutionState state)
	{
		return state switch
		{
			ScriptExecutionState.Pending => FontAwesomeIcon.Hourglass,
			ScriptExecutionState.Preparing => FontAwesomeIcon.ArrowUpToBracket,
			ScriptExecutionState.Running => FontAwesomeIcon.Play.MakeSolid(),
			ScriptExecutionState.Paused => FontAwesomeIcon.Pause.MakeSolid(),
			ScriptExecutionState.Done => FontAwesomeIcon.Check,
			ScriptExecutionState.Stopped => FontAwesomeIcon.Stop.MakeSolid(),
			ScriptExecutionState.Aborted => FontAwesomeIcon.XmarkLarge,
			_ => FontAwesomeIcon.ArrowProgress,
		};
	}

	/// <summary>
	/// Three labels differ from the enum names: Pending shows "Queued", Preparing shows "Starting"
	/// and Done shows "Finished". Any unlisted state shows " - ".
	/// </summary>
	public static string GetName(ScriptExecutionState state)
	{
		return state switch
		{
			ScriptExecutionState.Pending => "Queued",
			ScriptExecutionState.Preparing => "Starting",
			ScriptExecutionState.Running => "Running",
			ScriptExecutionState.Paused => "Paused",
			ScriptExecutionState.Done => "Finished",
			ScriptExecutionState.Stopped => "Stopped",
			ScriptExecutionState.Aborted => "Aborted",
			_ => " - ",
		};
	}

	/// <summary>
	/// Only Running and Aborted get a colour class. Every other state returns an empty string, so
	/// callers add no extra styling.
	/// </summary>
	public static string GetClass(ScriptExecutionState state)
	{
		return state switch
		{
			ScriptExecutionState.Running => "el-color-success",
			ScriptExecutionState.Aborted => "el-color-danger",
			_ => "",
		};
	}
}
