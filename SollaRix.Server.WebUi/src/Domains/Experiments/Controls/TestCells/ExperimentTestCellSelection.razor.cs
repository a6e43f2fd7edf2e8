/*
 * Shows a search box for adding test cells to one cell group of an experiment, and only while that
 * experiment is open. The search box calls a query factory for each text query. The factory limits
 * results by the PAT cell type of the group's leading cell and passes this experiment and group as
 * the query's Exception reference. OnParametersSetAsync recomputes the leading cell and makes the
 * search box reload when that cell's type changes. Matches are filtered again on the client and
 * drawn as a row of columns, and a pick is forwarded to OnItemSelected.
 */
using Havit.Blazor.Components.Web;
using SollaRix.Server.Domain.Common.Contract.Controllers;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Extensions;
using SollaRix.Server.WebUi.Shared.Dialogs.Hosted;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.SearchBox;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Threading.Tasks;
using SollaRix.Server.WebUi.Shared.TooltipsAndOthers;


namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.TestCells;

public class ExperimentTestCellSelection : ComponentBase
{
	#region Parameters

	[Parameter]
	public required Guid CellGroupId { get; set; }

	[Parameter]
	public required ExperimentDto Experiment { get; set; }

	[Parameter]
	public EventCallback<CompatibleTestCellDto> OnItemSelected { get; set; }

	#endregion

	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		// When the experiment is not open, nothing at all is rendered, so no search box is shown
		// or captured.
		if (IsExperimentOpen)
		{
			__builder.OpenComponent<SubscriptionSearchBox<CompatibleTestCellDto>>(0);
			// The search box invokes this factory per query, and _leadingCell is read at that time
			// rather than when the fragment is built. That is why a type change needs the explicit
			// ForceUpdateAsync below. Page asks for the first page of 30 items.
			__builder.AddComponentParameter(1, "ListQuery", new Func<string, IListQuery<CompatibleTestCellDto>>(query => new ListCompatibleCellQuery()
			{
				PatCellType = _leadingCell?.TestCellPatCellType,
				Exception = new CompatibleCellExperimentReference()
				{
					ExperimentId = Experiment.Id,
					CellGroupId = CellGroupId
				},
				Filter = query,
				Page = new(0, 30, false)
			}));
			__builder.AddComponentParameter(2, "CssClass", "w-floating-input limited-dropdown");
			__builder.AddComponentParameter(3, "Placeholder", "Add Test Cell");
			__builder.AddComponentParameter(4, "Hotkey", "t");
			// Hides cells already in this exact group of this experiment; see SearchBoxFilter.
			__builder.AddComponentParameter(5, "SearchBoxFilter", new Func<CompatibleTestCellDto, bool>(SearchBoxFilter));
			__builder.AddComponentParameter(6, "OnItemSelected", EventCallback.Factory.Create<CompatibleTestCellDto>(this, OnItemSelectedInternalAsync));
			__builder.AddAttribute(7, "ItemTemplate", (RenderFragment<CompatibleTestCellDto>)(dto => builder => RenderItem(builder, dto)));
			__builder.AddAttribute(8, "NotFoundTemplate", (RenderFragment)RenderNotFound);
			// The captured reference is what lets OnParametersSetAsync force a reload.
			__builder.AddComponentReferenceCapture(9, value => _searchBox = (SubscriptionSearchBox<CompatibleTestCellDto>)value);
			__builder.CloseComponent();
		}
	}

	private void RenderItem(RenderTreeBuilder builder, CompatibleTestCellDto dto)
	{
		// Running cells get grey text in the reference, type, experiment and assignment columns.
		string mutedCss = dto.IsRunning ? "text-muted" : "";

		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "experiment-testcell-selection__cell " + mutedCss);
		builder.OpenComponent<HxIcon>(2);
		builder.AddComponentParameter(3, "Icon", (IconBase)FontAwesomeIcon.BatteryEmpty);
		builder.CloseComponent();
		builder.AddMarkupContent(4, "\n");
		builder.OpenElement(5, "b");
		builder.AddContent(6, dto.ToReferenceString());
		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent(7, "\n");

		builder.OpenElement(8, "div");
		builder.AddAttribute(9, "class", "experiment-testcell-selection__cell pe-0");
		if (dto.HasPatButton)
		{
			builder.OpenComponent<ElTooltip2>(10);
			builder.AddComponentParameter(11, "Text", "This cell has a PAT-Button");
			builder.AddAttribute(12, "ChildContent", (RenderFragment)(inner =>
			{
				inner.OpenComponent<HxIcon>(13);
				inner.AddComponentParameter(14, "CssClass", "el-color-primary ms-1");
				inner.AddComponentParameter(15, "Icon", (IconBase)FontAwesomeIcon.Fingerprint);
				inner.CloseComponent();
			}));
			builder.CloseComponent();
		}
		builder.CloseElement();
		builder.AddMarkupContent(16, "\n");

		builder.OpenElement(17, "div");
		builder.AddAttribute(18, "class", "experiment-testcell-selection__cell ps-1  " + mutedCss);
		builder.AddContent(19, dto.PatCellType.ToDescriptionString());
		builder.CloseElement();
		builder.AddMarkupContent(20, "\n");

		builder.OpenElement(21, "div");
		builder.AddAttribute(22, "class", "experiment-testcell-selection__cell");
		// Marks cells whose type does not match the group's leading cell, as decided by
		// IsCompatible.
		if (!dto.IsCompatible(_leadingCell))
		{
			builder.OpenComponent<HxIcon>(23);
			builder.AddComponentParameter(24, "CssClass", "el-color-warning");
			builder.AddComponentParameter(25, "Icon", (IconBase)FontAwesomeIcon.NotEqual);
			builder.CloseComponent();
		}
		builder.CloseElement();
		builder.AddMarkupContent(26, "\n");

		builder.OpenElement(27, "div");
		builder.AddAttribute(28, "class", "experiment-testcell-selection__cell");
		// A missing build or a missing composition both leave this column as an empty div. The
		// tooltip lambdas capture this local.
		TestCellCompositionDto? composition = dto.CurrentBuild?.Composition;
		if (composition != null)
		{
			builder.OpenComponent<ElTooltip>(29);
			builder.AddAttribute(30, "ChildContent", (RenderFragment)(inner =>
			{
				inner.OpenComponent<HxIcon>(31);
				inner.AddComponentParameter(32, "Icon", (IconBase)FontAwesomeIcon.LayerGroup);
				inner.CloseComponent();
			}));
			builder.AddAttribute(33, "TooltipTemplate", (RenderFragment)(inner =>
			{
				inner.OpenElement(34, "div");
				inner.AddAttribute(35, "class", "text-start pre-wrap");
				inner.AddContent(36, composition.ToDisplayCompositionOfGroupValue());
				inner.CloseElement();
			}));
			builder.CloseComponent();
		}
		builder.CloseElement();
		builder.AddMarkupContent(37, "\n");

		builder.OpenElement(38, "div");
		builder.AddAttribute(39, "class", "experiment-testcell-selection__cell");
		if (dto.IsRunning)
		{
			builder.OpenComponent<HxIcon>(40);
			builder.AddComponentParameter(41, "Icon", (IconBase)FontAwesomeIcon.Play.MakeSolid());
			builder.AddComponentParameter(42, "CssClass", "text-success");
			builder.CloseComponent();
		}
		builder.CloseElement();
		builder.AddMarkupContent(43, "\n");

		builder.OpenElement(44, "div");
		builder.AddAttribute(45, "class", "experiment-testcell-selection__cell  " + mutedCss);
		if (dto.Experiment != null)
		{
			builder.OpenComponent<HxIcon>(46);
			builder.AddComponentParameter(47, "Icon", (IconBase)FontAwesomeIcon.Flask);
			builder.CloseComponent();
			// A cell that already belongs to the current experiment, but in another group, gets a
			// highlighted label instead of the experiment name.
			if (dto.Experiment.ExperimentId == Experiment.Id)
			{
				builder.AddMarkupContent(48, "<span class=\"text-warning\">This Experiment</span>");
			}
			else
			{
				builder.AddContent(49, " " + dto.Experiment.ExperimentName);
			}
		}
		builder.CloseElement();
		builder.AddMarkupContent(50, "\n");

		builder.OpenElement(51, "div");
		builder.AddAttribute(52, "class", "experiment-testcell-selection__cell  " + mutedCss);
		// The assignment column reads as the controller icon, then "Controller - Channel".
		if (dto.Assignment != null)
		{
			builder.OpenComponent<ControllerTypeIcon>(53);
			builder.AddComponentParameter(54, "CssClass", "el-color-body");
			builder.AddComponentParameter(55, "ControllerType", (TesterTypeDto?)dto.Assignment.ControllerType);
			builder.CloseComponent();
			builder.AddContent(56, " " + dto.Assignment.ControllerName + " - ");
			builder.AddContent(57, dto.Assignment.ChannelName);
		}
		builder.CloseElement();
	}

	private void RenderNotFound(RenderTreeBuilder builder)
	{
		builder.OpenComponent<HxIcon>(0);
		builder.AddComponentParameter(1, "CssClass", "me-2");
		builder.AddComponentParameter(2, "Icon", (IconBase)FontAwesomeIcon.Ban);
		builder.CloseComponent();

		// Because the query is restricted to the leading cell's type, the empty message names that
		// type when there is one.
		if (_leadingCell != null)
		{
			builder.OpenElement(3, "div");
			builder.AddContent(4, "No further cells with type \"");
			builder.AddContent(5, _leadingCell.TestCellPatCellType.ToDescriptionString());
			builder.AddContent(6, "\" found.");
			builder.CloseElement();
		}
		else
		{
			builder.AddMarkupContent(7, "<div>No results ...</div>");
		}
	}

	#region Helpers

	/// <summary>
	/// Set in OnParametersSetAsync. It is null when the group has no leading cell, and the query
	/// then carries no PatCellType.
	/// </summary>
	ExperimentTestCellDto? _leadingCell;

	private bool IsExperimentOpen => Experiment.State == ExperimentStateDto.Open;

	private async Task OnItemSelectedInternalAsync(CompatibleTestCellDto dto)
	{
		await OnItemSelected.InvokeAsync(dto).ConfigureAwait(false);
	}

	SubscriptionSearchBox<CompatibleTestCellDto>? _searchBox;
	/// <summary>
	/// Holds the last leading-cell type seen, so that a reload is triggered only on a change.
	/// </summary>
	TestCellPatCellType? _cellType;

	protected override async Task OnParametersSetAsync()
	{
		_leadingCell = Experiment.Groups.GetLeadingCell(CellGroupId);

		// If the type goes from a value to null, for example when the group loses its leading
		// cell, the two differ and the search box reloads. A different leading cell of the same
		// type causes no reload.
		if (_leadingCell?.TestCellPatCellType != _cellType)
		{
			_cellType = _leadingCell?.TestCellPatCellType;
			// On the first parameter set the search box has not been rendered or captured yet. The
			// first query then already uses the current _leadingCell.
			if (_searchBox != null)
			{
				await _searchBox.ForceUpdateAsync().ConfigureAwait(false);
			}
		}
	}

	/// <summary>
	/// A cell is hidden only when both its experiment id and its group id match this component's. A
	/// cell with no experiment gives null on both comparisons and is kept, and so is a cell in
	/// another group of this experiment.
	/// </summary>
	private bool SearchBoxFilter(CompatibleTestCellDto dto)
	{
		return !((dto.Experiment?.ExperimentId == Experiment.Id) && (dto.Experiment?.CellGroupId == CellGroupId));
	}

	[Inject]
	private HostedDialogService HostedDialogService { get; set; } = default!;

	#endregion
}
