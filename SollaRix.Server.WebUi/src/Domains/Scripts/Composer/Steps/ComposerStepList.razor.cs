/*
 * Shows a composer script's steps in a grid and edits them: it adds, duplicates, moves and deletes
 * the selected steps. Each edit copies Steps to a list and changes the order. It then rewrites the
 * step numbers that limit Then targets point to, so each target follows its step, and passes the
 * list to RefreshStepsAsync. That method stores the list, refreshes the grid provider and raises
 * StepsChanged. Rendering happens only after Rerender sees the hash of State and SelectedSteps
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.WebUi.Extensions;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using SollaRix.Server.WebUi.Shared.Icons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using SollaRix.Server.WebUi.Shared.Controls.Grids;

namespace SollaRix.Server.WebUi.Domains.Scripts.Composer.Steps;

public partial class ComposerStepList : IDisposable
{
	private DelegateElGridDataProvider<ComposerStep>? _stepDataProvider;
	private bool _shouldRender;
	private int _hashCode;
	/// <summary>
	/// Spacing between step numbers; a step at list position p is given number (p + 1) * 10 when
	/// added.
	/// </summary>
	private const int StepNumberGap = 10;

	[Parameter]
	[EditorRequired]
	public required ComposerStep[] Steps { get; set; }

	[Parameter]
	public EventCallback<ComposerStep[]> StepsChanged { get; set; }

	[Parameter]
	public EventCallback<ComposerStep[]> SelectedStepsChanged { get; set; }

	[Parameter]
	public ComposerState? State { get; set; }

	[Parameter]
	public ComposerStep[] SelectedSteps { get; set; } = Array.Empty<ComposerStep>();

	private int NewHashCode => HashCode.Combine(State?.GetHashCode(),
		SelectedSteps.SafeSequenceGetHashCode());

	/// <summary>
	/// Marks a render as pending only when the State/selection hash differs from the last one seen,
	/// so a change to Steps alone does not set the flag here.
	/// </summary>
	private void Rerender()
	{
		if (_hashCode == NewHashCode) return;
		
		_hashCode = NewHashCode;
		_shouldRender = true;
	}
	
	protected override bool ShouldRender()
	{
		// The flag is consumed, so each Rerender allows exactly one render.
		if (_shouldRender)
		{
			_shouldRender = false;
			return true;
		}
		
		return false;
	}

	protected override void OnParametersSet()
	{
		// The lambda reads Steps when the grid asks for data, so a provider refresh after Steps is
		// reassigned returns the new list.
		_stepDataProvider = new DelegateElGridDataProvider<ComposerStep>(() =>
		{
			return Steps.ToList();
		});

		Rerender();
	}

	private async Task OnAddStepAsync(ComposerStep? step)
	{
		var stepsBeforeAdd = Steps.ToList();
		
		var steps = Steps.ToList();
		// Insert position is just after the last selected step, or the end when nothing is
		// selected. With [A,B,C] and B selected, lastIndex is 2 and the new step gets number 30;
		// with no selection it is 3 and number 40.
		var lastIndex = SelectedSteps
			.Select(s => steps.IndexOf(s) + 1)
			.Where(index => index >= 0)
			.DefaultIfEmpty(steps.Count)
			.Max();
		
		if (step == null)
		{
			step = new ComposerStep { StepNumber = (lastIndex + 1) * StepNumberGap }.SetDefaultRest();
			steps.Insert(lastIndex, step);
			
			UpdateLimitsOnAdd(stepsBeforeAdd, steps);
		}
		else
		{
			step.StepNumber = (lastIndex + 1) * StepNumberGap;
			steps.Insert(lastIndex, step);
			
			// These lines are needed in case we add a duplicated step
			UpdateLimitsOnAdd(stepsBeforeAdd, steps, step);
		}
		
		await RefreshStepsAsync(steps);
		// The added step becomes the only selection.
		OnSelectedStepsChanged(new[] { step });
	}
	
	private async Task OnDuplicateAsync(ComposerStep step)
	{
		// The JSON clone is added after the current selection, not necessarily after the original.
		var clonedStep = step.CloneUsingJson();
		
		await OnAddStepAsync(clonedStep);
	}

	private async Task OnMoveUpAsync()
	{
		if (!SelectedSteps.Any()) return;
		
		var stepsBeforeMove = Steps.ToList();
		
		var steps = Steps.ToList();
		// Indexes are processed in ascending order, and a step swaps only with an unselected
		// predecessor, so a selected block keeps its shape. With [A,B,C,D] and B,C selected, the
		// result is [B,C,A,D]; a block already at the top stays.
		foreach (var index in SelectedSteps.Select(step => steps.IndexOf(step))
			         .Where(index => index > 0)
			         .OrderBy(index => index).ToList())
		{
			if (!SelectedSteps.Contains(steps[index-1]))
			{
				(steps[index], steps[index-1]) = (steps[index-1], steps[index]);
			}
		}
		
		UpdateLimitsOnMove(stepsBeforeMove, steps);
		
		await RefreshStepsAsync(steps);
	}

	private async Task OnMoveDownAsync()
	{
		if (!SelectedSteps.Any()) return;
		
		var stepsBeforeMove = Steps.ToList();
		
		var steps = Steps.ToList();
		// Mirror of moving up: indexes are handled in descending order so a selected block moves
		// down together and stops at the end.
		foreach (var index in SelectedSteps.Select(step => steps.IndexOf(step))
			         .Where(index => index >= 0 && index < steps.Count - 1)
			         .OrderByDescending(index => index).ToList())
		{
			if (!SelectedSteps.Contains(steps[index+1]))
			{
				(steps[index], steps[index+1]) = (steps[index+1], steps[index]);
			}
		}
		
		UpdateLimitsOnMove(stepsBeforeMove, steps);
		
		await RefreshStepsAsync(steps);
	}
	
	private async Task OnDeleteStepAsync()
	{
		var stepsBeforeDelete = Steps.ToList();
		var steps = Steps.ToList();
		
		steps.RemoveWhere(SelectedSteps.Contains);
		
		UpdateLimitsOnDelete(stepsBeforeDelete, steps, SelectedSteps);
		
		// The selection is cleared before notifying, because the removed steps are no longer in
		// the list.
		OnSelectedStepsChanged(Array.Empty<ComposerStep>());
		
		await RefreshStepsAsync(steps);
	}

	private void UpdateLimitsOnDelete(List<ComposerStep> stepsBeforeDelete, List<ComposerStep> newSteps, ComposerStep[] removedSteps)
	{
		// Find references to removed steps
		var removedNumbers = removedSteps.Select(s => s.StepNumber).ToHashSet();
		
		// Map old step numbers to new index based on the order they were moved
		var oldStepNumberToNewStepNumberMapping = new Dictionary<int, int>();
		// Maps each survivor's current number to the number its position had before. For [10 A, 20
		// B, 30 C] with B removed, the map is 10→10 and 30→20; limits targeting 20 become null,
		// and limits targeting 30 become 20.
		for (var i = 0; i < newSteps.Count; i++)
		{
			// oldSteps[i] was moved to newSteps[i]
			oldStepNumberToNewStepNumberMapping[newSteps[i].StepNumber] = stepsBeforeDelete[i].StepNumber;
		}
		
		// All steps are there, but limits might still point to unscripted or deleted steps
		foreach (var limit in GetAllLimitGroupThenWithStepReference(newSteps))
		{
			if (removedNumbers.Contains(limit.Step!.Value))
			{
				limit.Step = null;
			}
			
			// A target nulled just above is looked up as -1, which matches no step number unless a
			// step is numbered -1.
			var stepId = limit.Step ?? -1;
			if (oldStepNumberToNewStepNumberMapping.TryGetValue(stepId, out var oldStepNumber))
			{
				limit.Step = oldStepNumber;
			}
		}
	}

	private void UpdateLimitsOnMove(List<ComposerStep> stepsBeforeMove, List<ComposerStep> newSteps)
	{
		// Create mapping from reference to new index
		var oldStepNumberToNewStepNumberMapping = new Dictionary<int, int>();
		// For [10 A, 20 B, 30 C] with B moved up, the map is 20→10, 10→20 and 30→30. A single pass
		// over the limits then reads old numbers only, so no target is remapped twice.
		for (var i = 0; i < stepsBeforeMove.Count; i++)
		{
			// oldSteps[i] was moved to newSteps[i]
			oldStepNumberToNewStepNumberMapping[newSteps[i].StepNumber] = stepsBeforeMove[i].StepNumber;
		}

		// Update limits
		foreach (var limitGroupThen in GetAllLimitGroupThenWithStepReference(newSteps))
		{
			var stepId = limitGroupThen.Step!.Value;
			if (oldStepNumberToNewStepNumberMapping.TryGetValue(stepId, out var oldStepNumber))
			{
				limitGroupThen.Step = oldStepNumber;
			}
		}
	}
	
	private void UpdateLimitsOnAdd(List<ComposerStep> stepsBeforeAdd, List<ComposerStep> newSteps,
		ComposerStep? duplicatedStep = null)
	{
		// Create mapping from reference to new index
		var oldStepNumberToStepMapping = new Dictionary<int, int>();
		int i;
		// Later keys overwrite earlier ones because the new step shares a number with the step it
		// displaces. For [10 A, 20 B, 30 C] with a step inserted after A, the map ends as 10→10,
		// 20→30 and 30→40.
		for (i = 0; i < stepsBeforeAdd.Count; i++)
		{
			// oldSteps[i] was moved to newSteps[i]
			oldStepNumberToStepMapping[newSteps[i].StepNumber] = stepsBeforeAdd[i].StepNumber;
		}
		// First edge case: stepping (0, new(1)) -> (0, 1, new(2))
		oldStepNumberToStepMapping[newSteps[^1].StepNumber] = newSteps[^1].StepNumber + StepNumberGap;
		
		foreach (var limitGroupThen in GetAllLimitGroupThenWithStepReference(newSteps))
		{
			var stepId = limitGroupThen.Step!.Value;
			if (oldStepNumberToStepMapping.TryGetValue(stepId, out var oldStepNumber))
			{
				limitGroupThen.Step = oldStepNumber;
			}
		}
		
		if (duplicatedStep == null) return;
		
		// After remapping, a limit on the added step that targets the number one gap below it is
		// pointed at the step's own number. A clone of step 10 targeting 10, inserted as 20, ends
		// up targeting 20.
		List<ComposerStep> testStep = [duplicatedStep];
		foreach (var limitGroupThen in GetAllLimitGroupThenWithStepReference(testStep))
		{
			if (limitGroupThen.Step + StepNumberGap == duplicatedStep.StepNumber)
			{
				// Second edge case when steps (0, 10, duplicate(10), 20) -> (0, 10, duplicate(10), 20)
				limitGroupThen.Step = duplicatedStep.StepNumber;
			}
		}
	}

	/// <summary>
	/// Yields only Then entries that have a step number, which is why callers read Step!.Value. The
	/// entries are the ones on the step objects themselves, so edits change those steps in place.
	/// </summary>
	private IEnumerable<ComposerLimitGroupThen> GetAllLimitGroupThenWithStepReference(List<ComposerStep> steps)
	{
		return steps
			.SelectMany(step => step.Limits)
			.Where(limitGroup => limitGroup.Then != null)
			.Select(limitGroup => limitGroup.Then!)
			.Where(then => then.Step.HasValue);
	}

	private async Task RefreshStepsAsync(List<ComposerStep> steps)
	{
		// Steps is assigned before the provider refresh so the grid's lambda returns the new list.
		Steps = steps.RecalculateIndices();
		
		await RefreshDataProviderAsync().ConfigureAwait(false);
		
		await StepsChanged.InvokeAsync(Steps);
	}

	private async Task RefreshDataProviderAsync()
	{
		// The provider is null until OnParametersSet first runs.
		if (_stepDataProvider == null) return;
		
		await _stepDataProvider.RefreshAsync().ConfigureAwait(false);
	}

	private void OnSelectedStepsChanged(ComposerStep[] steps)
	{
		// The local copy is updated so later code in the same handler sees the new selection
		// before the parent binds it back.
		SelectedSteps = steps;
		
		SelectedStepsChanged.InvokeAsync(steps);
	}

	private int?[] GetStepTargets(ComposerStep step) =>
		step.Limits
			.Select(l => l.Then?.Step)
			.Where(s => s.HasValue)
			.ToArray();
	
	public void Dispose() => _stepDataProvider?.Dispose();
}
