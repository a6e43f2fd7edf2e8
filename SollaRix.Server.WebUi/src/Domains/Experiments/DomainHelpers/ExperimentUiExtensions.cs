using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;

// In the UI's root namespace, like WebUiExtensions, so the experiment and data view pages find them.
namespace SollaRix.Server.WebUi;

/// <summary>What the experiment pages ask of an experiment before they offer an action.</summary>
public static class ExperimentUiExtensions
{
	/// <summary>False for no experiment or group (the create dialogs have none yet).</summary>
	public static bool HasExecutions(this LeanExperimentDto? experiment) => experiment?.ScriptExecutionsCount > 0;

	public static bool HasUnfinishedScripts(this LeanExperimentDto experiment) => experiment.FinishedScriptExecutionsCount < experiment.ScriptExecutionsCount;

	public static bool HasExecutions(this ExperimentCellGroupDto? group) => group?.Cells.Any(c => c.Executions.Length > 0) == true;

	public static bool HasExecutions(this ExperimentDto? experiment) => experiment?.Groups.Any(g => g.HasExecutions()) == true;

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

	private static IEnumerable<IDynamicField> GroupFields(this TestCellCompositionDto? composition) =>
		composition?.Fields.Where(f => f.Definition.Group == "Group") ?? [];

	/// <summary>
	/// A cell fits a cell group when its build has the group's values (the fields marked "Group") of
	/// the group's leading cell; any cell fits a group without cells.
	/// </summary>
	public static bool IsCompatible(this CompatibleTestCellDto cell, ExperimentTestCellDto? leadingCell)
	{
		var own = cell.CurrentBuild?.Composition.GroupFields().ToDictionary(f => f.Definition.Key) ?? [];
		return leadingCell?.Composition.GroupFields().All(f => own.TryGetValue(f.Definition.Key, out var mine) && mine.IsSameValue(f)) ?? true;
	}

	/// <summary>The group's values of a composition, one "Name: value" a line.</summary>
	public static string ToDisplayCompositionOfGroupValue(this TestCellCompositionDto? composition) =>
		string.Join("\n", composition.GroupFields().OrderBy(f => f.Definition.Position).Select(f => $"{f.Definition.Name}: {f.ToDisplayStringValue()}"));
}
