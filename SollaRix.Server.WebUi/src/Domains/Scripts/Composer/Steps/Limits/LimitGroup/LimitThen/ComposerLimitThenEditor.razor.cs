/*
 * Edits what follows a limit group: a target step and a repeat count. The stored Loops value is
 * read and written one lower through LoopsInternal, and both the operator and step properties go
 * through it, so Loops 0 reads as unlimited and Loops 1 as no step. No setter raises
 * LimitGroupThenChanged; that is left to LimitGroupThenChangedHandler.
 */
using System.ComponentModel;
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.WebUi.Domains.Scripts.Composer.Controls;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.Scripts.Composer.Steps.Limits.LimitGroup.LimitThen;

public partial class ComposerLimitThenEditor
{
	private enum LoopsOperator
	{
		Unlimited,
		[Description("FOR")]
		For
	}

	[Parameter, EditorRequired]
	public required ComposerLimitGroupThen LimitGroupThen { get; set; }

	[Parameter]
	public EventCallback<ComposerLimitGroupThen> LimitGroupThenChanged { get; set; }

	[Parameter, EditorRequired]
	public required int[] AvailableSteps { get; set; }

	[Parameter, EditorRequired]
	public required int CurrentStepNumber { get; set; }

	private Func<Task> LimitGroupThenChangedHandler => async () => await LimitGroupThenChanged.InvokeAsync(LimitGroupThen);

	/// <summary>
	/// Unlimited stores Loops 0; For stores Loops 2, because LoopsInternal is set to 1.
	/// </summary>
	private LoopsOperator SelectedLoopsOperator
	{
		get
		{
			return LoopsInternal == -1
				? LoopsOperator.Unlimited
				: LoopsOperator.For;
		}
		set
		{
			LoopsInternal = value == LoopsOperator.Unlimited
				? -1
				: 1;
		}
	}
	/// <summary>
	/// Reads null while Loops is 1; setting a step then raises Loops to 2 so that the step is kept.
	/// </summary>
	private int? StepsInternal
	{
		get
		{
			return LoopsInternal == 0
				? null
				: LimitGroupThen.Step;
		}
		set
		{
			if (value != null && LoopsInternal == 0)
			{
				LoopsInternal = 1;
			}

			LimitGroupThen.Step = value;
		}
	}
	/// <summary>
	/// Entering -4 clamps to -1 and stores Loops 0, which is unlimited; entering 0 stores Loops 1
	/// and clears Step.
	/// </summary>
	private int LoopsInternal
	{
		get
		{
			return LimitGroupThen.Loops - 1;
		}
		set
		{
			if (value == 0)
			{
				LimitGroupThen.Step = null;
			}

			if (value < -1)
			{
				value = -1;
			}

			LimitGroupThen.Loops = value + 1;
		}
	}
}
