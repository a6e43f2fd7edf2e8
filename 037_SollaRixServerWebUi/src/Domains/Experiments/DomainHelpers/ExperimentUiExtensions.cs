using Havit.Blazor.Components.Web.Bootstrap;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.WebUi.Shared.Dialogs;
using SollaRix.Server.WebUi.Shared.Modals;

// In the UI's root namespace, like WebUiExtensions, so the experiment and data view pages find them.
namespace SollaRix.Server.WebUi;

/// <summary>What the experiment pages ask of an experiment before they offer an action.</summary>
public static class ExperimentUiExtensions
{
	public static bool HasExecutions(this LeanExperimentDto experiment) => experiment.ScriptExecutionsCount > 0;

	public static bool HasUnfinishedScripts(this LeanExperimentDto experiment) => experiment.FinishedScriptExecutionsCount < experiment.ScriptExecutionsCount;

	public static bool HasExecutions(this ExperimentCellGroupDto group) => group.Cells.Any(c => c.Executions.Length > 0);

	public static bool HasExecutions(this ExperimentDto experiment) => experiment.Groups.Any(g => g.HasExecutions());

	public static bool HasNotFinishedScripts(this ExperimentDto experiment) =>
		experiment.Groups.SelectMany(g => g.Cells).SelectMany(c => c.Executions).Any(e => !e.ScriptExecutionState.IsFinished());

	/// <summary>The first cell of the group: the one whose composition the others follow.</summary>
	public static ExperimentTestCellDto? GetLeadingCell(this IEnumerable<ExperimentTestCellDto> cells) => cells.FirstOrDefault();

	public static ExperimentTestCellDto? GetLeadingCell(this ExperimentCellGroupDto group) => group.Cells.GetLeadingCell();

	public static ExperimentTestCellDto? GetLeadingCell(this IEnumerable<ExperimentCellGroupDto> groups, Guid? groupId) =>
		groups.FirstOrDefault(g => g.Id == groupId)?.GetLeadingCell();

	/// <summary>
	/// Keeps a selection in step with a reloaded list: each selected item is replaced by the new item
	/// with its key, and items no longer listed leave the selection.
	/// </summary>
	public static void ReplaceSelectedByKey<T, TKey>(this List<T> selected, IEnumerable<T> current, Func<T, TKey> key)
	{
		var byKey = current.GroupBy(key).ToDictionary(g => g.Key!, g => g.First());
		var replaced = selected.Select(item => byKey.GetValueOrDefault(key(item)!)).Where(item => item is not null).Select(item => item!).ToList();
		selected.Clear();
		selected.AddRange(replaced);
	}

	public static IElDialogResult<TNew> ToChangedTypeElDialogResult<TResult, TNew>(this IElDialogResult<TResult> result, Func<TResult, TNew> convert) =>
		new ElDialogResult<TNew> { Successful = result.Successful, Value = result.Successful ? convert(result.Value) : default! };

	public static IElDialogResult<TNew> ToChangedTypeElDialogResult<TResult, TNew>(this DialogResult<TResult> result, Func<TResult, TNew> convert) =>
		result.ToElDialogResult().ToChangedTypeElDialogResult(convert);
}
