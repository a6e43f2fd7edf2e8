/*
 * Shows one script execution's single-cell data view as a page with Charts, Logs, Raw Data and
 * Information tabs, a toolbar to edit, stop, restart or export the script, and controls to step
 * between cells, scripts and groups of the experiment. When parameters are set, the page asks the
 * server which data view belongs to the routed execution id, then subscribes to that data view.
 * Each data view push selects the matching slot, renews a live subscription to that slot's script
 * execution, re-subscribes to its experiment, loads or reconciles the stored UI settings and then
 * requests a render. Rendering is gated by a flag that state-changing code sets before calling
 * StateHasChanged and that is cleared after every render. Dispose releases all three
 * subscriptions.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using SollaRix.Server.WebUi.Domains.Experiments.Controls.Dialogs;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Navigations;
using SollaRix.Server.WebUi.Shared.Dialogs;
using SollaRix.Server.WebUi.Shared.Controls.Menus;
using SollaRix.Server.WebUi.Shared.TooltipsAndOthers;
using SollaRix.Server.WebUi.Domains.DataViews.UiSettings;
using SollaRix.Server.WebUi.Domains.DataViews.Sidebars;
using SollaRix.Server.WebUi.Domains.DataViews.Sidebars.Logs;
using SollaRix.Server.WebUi.Domains.DataViews.Informations;
using SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions;
using SollaRix.Server.WebUi.Domains.DataViews.Templates;
using SollaRix.Server.WebUi.Domains.DataViews.Dialogs;
using SollaRix.Server.WebUi.Domains.DataViews.Toolbars;
using SollaRix.Server.WebUi.Domains.ScriptExecutions.Charts;
using SollaRix.Server.WebUi.Domains.ExperimentContexts;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Measurements.Contract.Outputs;
using SollaRix.Server.WebUi.Shared.NotFound;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.WebUi.Domains.DataViews.Sidebars.Status;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Experiments.Contract;
using SollaRix.Server.WebUi.ErrorHandling;
using SollaRix.Server.Commands;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using System.Linq.Expressions;
using SollaRix.Server.Utils.Common.Extensions;

namespace SollaRix.Server.WebUi.Domains.DataViews;

/// <summary>
/// The guid constraint means a non-guid segment never reaches this page, so ScriptExecutionId is
/// always a parsed value here.
/// </summary>
[Route("/data-view/single-cell/{ScriptExecutionId:guid}")]
public class SingleCellDataViewPage : ComponentBase, IDisposable
{
	/// <summary>
	/// Shared by the toolbar chart actions and the charts area; the charts area replaces the whole
	/// list through SelectedChartsChanged, and the list is not persisted with the UI settings.
	/// </summary>
	private List<ElChartViewModel> _selectedCharts = [];
	
	[Parameter] public Guid ScriptExecutionId { get; set; }
	
	[Inject] private IDialogService DialogService { get; set; } = default!;
	[Inject] private IElNavigationService NavigationManager { get; set; } = default!;
	[Inject] private IUiSettingsService UiSettingsService { get; set; } = default!;
	[Inject] private Backend.IErrorHandledServerConnection ErrorHandledServerConnection { get; set; } = default!;
	[Inject] private Backend.IMappedServerConnection MappedServerConnection { get; set; } = default!;

	/// <summary>
	/// ShouldRender returns this flag and OnAfterRender clears it, so any state change that must
	/// appear on screen has to set it to true before StateHasChanged, or Blazor skips the render.
	/// </summary>
	private bool _shouldRender = false;

	/// <summary>
	/// Null both before the first subscription push and when the server reports no data view;
	/// PageLoadStateControl receives it as its Entity.
	/// </summary>
	private DataViewDto? _dataView;
	/// <summary>
	/// Loaded per data view id; BuildPageContent renders nothing while this is null, because the
	/// tab code dereferences it with the null-forgiving operator.
	/// </summary>
	private SingleCellDataViewUiSettings? _dataViewUiSettings;

	/// <summary>
	/// Subscription to the data view; replaced in Subscribe each time parameters resolve a data
	/// view id.
	/// </summary>
	private IDisposable? _subscription;
	/// <summary>
	/// Subscription to the selected slot's script execution; only kept while the data view is of
	/// SingleCell type and a slot matches the routed id.
	/// </summary>
	private IDisposable? _subscriptionSingleCellExecution;
	/// <summary>
	/// Subscription to the experiment that owns the selected execution; it feeds the experiment
	/// sidebar and every navigation and enable check.
	/// </summary>
	private IDisposable? _experimentSubscription;

	/// <summary>
	/// Seeded from the slot's execution before the server pushes, then overwritten by each push;
	/// the toolbar's script menu and the Raw Data tab appear only while it is set.
	/// </summary>
	private ScriptExecutionDto? _singleCellScriptExecution;
	private ExperimentDto? _experiment;
	/// <summary>
	/// Resolved slot whose execution id equals the routed ScriptExecutionId, or null when the data
	/// view holds no such slot.
	/// </summary>
	private ResolvedDataViewSlotDto? _selectedSlot;

	private PageLoadState _pageLoadState;

	/// <summary>
	/// Produces a path that fits this page's route template, so callers can link here without
	/// repeating the template string.
	/// </summary>
	public static string BuildNavigationPath(Guid scriptExecutionId)
	{
		return $"/data-view/single-cell/{scriptExecutionId}";
	}

	/// <summary>
	/// Prefers the selected slot's execution and falls back to the data view's first resolved slot;
	/// for a cell tag "A1" and a script named "Charge" the title is "A1 Charge", and with no slot
	/// at all it is "Data View".
	/// </summary>
	private string PageTitle => (_selectedSlot?.ScriptExecution
	                           ?? _dataView?.ResolvedSlots.FirstOrDefault()?.ScriptExecution)
							   is { } execution
		? $"{execution.TestCell.CellTag} {execution.Script.ScriptName}"
		: "Data View";

	/// <summary>
	/// Render frames are built by hand with fixed sequence numbers; Blazor's diff matches frames by
	/// these numbers, so each call site keeps its own unique number and new frames need numbers
	/// that are not used elsewhere in the same fragment.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<ElPageTitle>(0);
		builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, PageTitle)));
		builder.CloseComponent();

		builder.OpenComponent<MicrosoftLikeToolbar>(4);
		builder.AddComponentParameter(5, "CssToolbar", "sticky-top");
		builder.AddComponentParameter(6, "ShowBackButton", true);
		builder.AddAttribute(7, "ChildContent", (RenderFragment)BuildToolbar);
		builder.CloseComponent();

		// The page's content is handed to PageLoadStateControl as ChildContent, so the load state
		// and the data view it receives decide what the user sees while loading or when nothing
		// was found.
		builder.OpenComponent<PageLoadStateControl>(89);
		builder.AddComponentParameter(90, "State", _pageLoadState);
		builder.AddComponentParameter(91, "Entity", _dataView);
		builder.AddComponentParameter(92, "NotFoundTitle", "Data View not found");
		builder.AddAttribute(93, "ChildContent", (RenderFragment)BuildPageContent);
		builder.CloseComponent();

		// These dialogs are rendered with no parameters and outside the load-state control, so
		// they stay in the tree whatever state the page is in.
		builder.OpenComponent<CreateOrEditChartDialog>(280);
		builder.CloseComponent();
		builder.OpenComponent<DuplicateChartWithFieldDialog>(282);
		builder.CloseComponent();
		builder.OpenComponent<DeleteChartsDialog>(284);
		builder.CloseComponent();
		builder.OpenComponent<SelectChartTemplateDialog>(286);
		builder.CloseComponent();
		builder.OpenComponent<CreateChartTemplateDialog>(288);
		builder.CloseComponent();
		builder.OpenComponent<DataViewScriptExecutionStatusDialog>(290);
		builder.CloseComponent();
		builder.OpenComponent<RestartScriptExecutionDialog>(292);
		builder.CloseComponent();
	}

	/// <summary>
	/// Builds three blocks: the Experiment link needs the execution, the chart actions need loaded
	/// UI settings, and everything after the early return needs the execution again.
	/// </summary>
	private void BuildToolbar(RenderTreeBuilder builder)
	{
		if (_singleCellScriptExecution is not null)
		{
			builder.OpenComponent<ElLinkButton>(8);
			builder.AddComponentParameter(9, "Text", "Experiment");
			builder.AddComponentParameter(10, "HotkeyModifier", "ctrl");
			builder.AddComponentParameter(11, "Hotkey", "arrowup");
			builder.AddComponentParameter(12, "NavigationPath", ElNavigationTargets.GetExperimentPageGroupNavigationPath(
				_singleCellScriptExecution.Experiment.ExperimentId,
				_singleCellScriptExecution.Experiment.ExperimentCellGroupId));
			builder.AddComponentParameter(13, "Icon", FontAwesomeIcon.Flask);
			builder.AddComponentParameter(14, "Color", ThemeColor.None);
			builder.CloseComponent();
		}

		builder.OpenComponent<ElSeparator>(15);
		builder.CloseComponent();

		if (_dataViewUiSettings is not null)
		{
			builder.OpenComponent<ToolbarChartActions>(16);
			builder.AddComponentParameter(17, "DataView", _dataView);
			builder.AddComponentParameter(18, "SelectedCharts", _selectedCharts);
			builder.AddComponentParameter(19, "SingleCellSlot", _selectedSlot);
			builder.AddComponentParameter(20, "UiSettings", _dataViewUiSettings?.ChartsArea);
			builder.CloseComponent();
		}

		// Copied into a local so the script menu lambda closes over this non-null value rather
		// than re-reading the field when the fragment runs later.
		var execution = _singleCellScriptExecution;
		if (execution is null)
		{
			return;
		}

		builder.OpenComponent<ElSeparator>(21);
		builder.CloseComponent();

		builder.OpenComponent<MenuGroupLabel>(22);
		builder.AddComponentParameter(23, "Label", "Script");
		builder.AddAttribute(24, "ChildContent", (RenderFragment)(menu => BuildScriptMenu(menu, execution)));
		builder.CloseComponent();

		builder.OpenComponent<ElSeparator>(79);
		builder.CloseComponent();

		builder.OpenComponent<ElLinkButton>(80);
		builder.AddComponentParameter(81, "Text", "Exports");
		builder.AddComponentParameter(82, "Hotkey", "x");
		builder.AddComponentParameter(83, "HotkeyModifier", "alt");
		builder.AddComponentParameter(84, "Tooltip", "Open Exports for this Test Script");
		// The export path comes from the selected slot, so it is null when no slot matches even
		// though the execution itself is known.
		builder.AddComponentParameter(85, "NavigationPath", ElNavigationTargets.ExportsPagePath(_selectedSlot?.ScriptExecution.RelativeExportPath));
		builder.AddComponentParameter(86, "Icon", FontAwesomeIcon.Folder);
		builder.AddComponentParameter(87, "Color", ThemeColor.None);
		builder.CloseComponent();
	}

	/// <summary>
	/// Live Edit and Editor share the hotkey, icon and editor path and differ only in text and
	/// tooltip, picked by whether the execution state can be updated live.
	/// </summary>
	private void BuildScriptMenu(RenderTreeBuilder builder, ScriptExecutionDto execution)
	{
		if (execution.State.IsLiveUpdateable())
		{
			builder.OpenComponent<ElLinkButton>(25);
			builder.AddComponentParameter(26, "Text", "Live Edit");
			builder.AddComponentParameter(27, "Hotkey", "l");
			builder.AddComponentParameter(28, "HotkeyModifier", "alt");
			builder.AddComponentParameter(29, "Tooltip", "Open Test Script Editor for Live Update");
			builder.AddComponentParameter(30, "NavigationPath", ElNavigationTargets.GetEditorNavigationPath(_singleCellScriptExecution));
			builder.AddComponentParameter(31, "Icon", FontAwesomeIcon.Scroll);
			builder.CloseComponent();
		}
		else
		{
			builder.OpenComponent<ElLinkButton>(32);
			builder.AddComponentParameter(33, "Text", "Editor");
			builder.AddComponentParameter(34, "Hotkey", "l");
			builder.AddComponentParameter(35, "HotkeyModifier", "alt");
			builder.AddComponentParameter(36, "Tooltip", "Open Test Script Editor");
			builder.AddComponentParameter(37, "NavigationPath", ElNavigationTargets.GetEditorNavigationPath(_singleCellScriptExecution));
			builder.AddComponentParameter(38, "Icon", FontAwesomeIcon.Scroll);
			builder.CloseComponent();
		}

		builder.OpenComponent<HxDropdownButtonGroup>(39);
		builder.AddAttribute(40, "ChildContent", (RenderFragment)(dropdown => BuildStopDropdown(dropdown, execution)));
		builder.CloseComponent();

		// The Restart button reads the field when it is clicked, not the execution passed to this
		// method, so it uses the latest pushed execution.
		builder.OpenComponent<ElButton>(74);
		builder.AddComponentParameter(75, "Text", "Restart");
		builder.AddComponentParameter(76, "Hotkey", "r");
		builder.AddComponentParameter(77, "Icon", FontAwesomeIcon.RotateExclamation);
		builder.AddComponentParameter(78, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnRestartAsync(_singleCellScriptExecution!.Id)));
		builder.CloseComponent();
	}

	/// <summary>
	/// The toggle and both menu items are disabled once the execution state reports finished; the
	/// first item stops only this execution and the second stops every stoppable execution of the
	/// same test cell.
	/// </summary>
	private void BuildStopDropdown(RenderTreeBuilder builder, ScriptExecutionDto execution)
	{
		builder.OpenComponent<HxDropdownToggleButton>(41);
		builder.AddComponentParameter(42, "Enabled", (bool?)!execution.State.IsFinished());
		builder.AddComponentParameter(43, "Icon", FontAwesomeIcon.Stop.MakeSolid());
		builder.AddComponentParameter(44, "data-hotkey", "p");
		builder.AddComponentParameter(45, "data-modifier", "alt");
		builder.AddComponentParameter(46, "Color", (ThemeColor?)ThemeColor.None);
		builder.AddAttribute(47, "ChildContent", (RenderFragment)(toggle => toggle.AddMarkupContent(48, "Stop")));
		builder.CloseComponent();

		builder.OpenComponent<HxDropdownMenu>(50);
		builder.AddAttribute(51, "ChildContent", (RenderFragment)(dropdownMenu =>
		{
			dropdownMenu.OpenComponent<HxDropdownItemNavLink>(52);
			dropdownMenu.AddComponentParameter(53, "data-hotkey", "t");
			dropdownMenu.AddComponentParameter(54, "data-modifier", "alt");
			dropdownMenu.AddComponentParameter(55, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnStopOneScriptAsync));
			dropdownMenu.AddComponentParameter(56, "Enabled", (bool?)!execution.State.IsFinished());
			dropdownMenu.AddAttribute(57, "ChildContent", (RenderFragment)(item =>
			{
				item.OpenComponent<HxIcon>(58);
				item.AddComponentParameter(59, "Icon", FontAwesomeIcon.Stop.MakeSolid());
				item.CloseComponent();
				item.AddMarkupContent(60, "Stop <strong>this</strong> Script and start next");
			}));
			dropdownMenu.CloseComponent();

			dropdownMenu.OpenComponent<HxDropdownItemNavLink>(63);
			dropdownMenu.AddComponentParameter(64, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnStopScriptsOnCellAsync));
			dropdownMenu.AddComponentParameter(65, "data-hotkey", "a");
			dropdownMenu.AddComponentParameter(66, "data-modifier", "alt");
			dropdownMenu.AddComponentParameter(67, "Enabled", (bool?)!execution.State.IsFinished());
			dropdownMenu.AddAttribute(68, "ChildContent", (RenderFragment)(item =>
			{
				item.OpenComponent<HxIcon>(69);
				item.AddComponentParameter(70, "Icon", FontAwesomeIcon.Stop.MakeSolid());
				item.CloseComponent();
				item.AddMarkupContent(71, "Stop <strong>all</strong> Scripts for this Test Cell");
			}));
			dropdownMenu.CloseComponent();
		}));
		builder.CloseComponent();
	}

	/// <summary>
	/// Returns without output until both the data view and its UI settings exist, which keeps
	/// BuildTabs and BuildChartsTab from dereferencing null settings.
	/// </summary>
	private void BuildPageContent(RenderTreeBuilder builder)
	{
		if (_dataView is null || _dataViewUiSettings is null)
		{
			return;
		}

		builder.OpenComponent<ExperimentContextWrapper>(94);
		builder.AddComponentParameter(95, "Experiment", _experiment);
		builder.AddComponentParameter(96, "CurrentPageType", ExperimentContextPage.SingleCellDataView);
		builder.AddComponentParameter(97, "SelectedGroupId", _selectedSlot?.ScriptExecution.Experiment.ExperimentCellGroupId);
		builder.AddComponentParameter(98, "SelectedScriptId", _selectedSlot?.ScriptExecution.Script.ScriptId);
		builder.AddComponentParameter(99, "SelectedTestCellId", _selectedSlot?.ScriptExecution.TestCell.TestCellId);
		builder.AddComponentParameter(100, "CssClassScrollContent", "d-flex");
		builder.AddComponentParameter(101, "CssClassScrollContainer", "overflow-hidden");
		builder.AddAttribute(102, "WidgetTemplate", (RenderFragment)BuildStatusWidget);
		builder.AddAttribute(107, "ChildContent", (RenderFragment)BuildTabs);
		builder.CloseComponent();
	}

	private void BuildStatusWidget(RenderTreeBuilder builder)
	{
		builder.OpenComponent<DataViewScriptExecutionStatusWidget>(103);
		builder.AddComponentParameter(104, "CssClass", "border p-2 rounded-1 flex-grow-1 bg-white");
		builder.AddComponentParameter(105, "DataView", _dataView);
		// Passes the routed id rather than the selected slot, so the widget focuses the requested
		// execution even while no slot has been matched.
		builder.AddComponentParameter(106, "FocusOnScriptExecutionOrSlotId", (Guid?)ScriptExecutionId);
		builder.CloseComponent();
	}

	/// <summary>
	/// The active tab comes from the UI settings; switching tabs stores the new id and saves
	/// through SaveUiSettingsAsync, which also triggers the render.
	/// </summary>
	private void BuildTabs(RenderTreeBuilder builder)
	{
		builder.OpenElement(108, "div");
		builder.AddAttribute(109, "class", "flex-grow-1 gap-1 d-flex flex-row data-view-page");
		builder.OpenElement(110, "div");
		builder.AddAttribute(111, "class", "data-view-page__tabs");

		builder.OpenComponent<ElTabPanel>(112);
		builder.AddComponentParameter(113, "CssClass", "flex-grow-1 d-flex flex-column");
		builder.AddComponentParameter(114, "CssClassContent", "flex-grow-1 d-flex flex-column border-start border-end border-bottom rounded-bottom");
		builder.AddComponentParameter(115, "ActiveTabId", _dataViewUiSettings!.ActiveTab);
		builder.AddComponentParameter(116, "ActiveTabIdChanged", EventCallback.Factory.Create<string>(this, value =>
		{
			_dataViewUiSettings!.ActiveTab = value;
			return SaveUiSettingsAsync();
		}));
		builder.AddAttribute(117, "NavigationTemplate", (RenderFragment)BuildCellNavigation);
		builder.AddAttribute(212, "ChildContent", (RenderFragment)BuildTabContents);
		builder.CloseComponent();

		builder.CloseElement();
		builder.CloseElement();
	}

	/// <summary>
	/// The selector lists every cell, across all groups, that ran the current script; it is hidden
	/// when no slot is selected or no cell qualifies, which also guarantees that BuildCellSelect
	/// gets a non-empty list.
	/// </summary>
	private void BuildCellNavigation(RenderTreeBuilder builder)
	{
		var items = GetCellsForScript();
		if (_selectedSlot is null || items.Count == 0)
		{
			return;
		}

		builder.OpenElement(118, "div");
		builder.AddAttribute(119, "class", "d-flex gap-1 align-items-center");
		builder.OpenComponent<ElTooltip2>(120);
		builder.AddAttribute(121, "ChildContent", (RenderFragment)(select => BuildCellSelect(select, items)));
		builder.AddAttribute(178, "TooltipTemplate", (RenderFragment)BuildNavigationTooltip);
		builder.CloseComponent();
		builder.CloseElement();
	}

	/// <summary>
	/// A selection does not change the bound value directly; ValueChanged navigates to the chosen
	/// cell's execution, and the routed page then reloads with the new slot.
	/// </summary>
	private void BuildCellSelect(RenderTreeBuilder builder, List<(ExperimentCellGroupDto Group, ExperimentTestCellDto Cell)> items)
	{
		builder.OpenComponent<HxSelect<Guid, (ExperimentCellGroupDto Group, ExperimentTestCellDto Cell)>>(122);
		builder.AddComponentParameter(123, "Data", items);
		// FirstOrDefault on a list of tuples yields a default tuple whose Cell is null when the
		// current cell is absent, hence the conditional access; the first item's id is the
		// fallback handed to OrIfIsNullOrEmpty.
		builder.AddComponentParameter(124, "Value", GuidExtensions.OrIfIsNullOrEmpty(
			items.FirstOrDefault(i => i.Cell.TestCellId == _selectedSlot!.ScriptExecution.TestCell.TestCellId).Cell?.TestCellId,
			items.FirstOrDefault().Cell.TestCellId));
		builder.AddComponentParameter(125, "ValueExpression", (Expression<Func<Guid>>)(() => _selectedSlot!.ScriptExecution.TestCell.TestCellId));
		builder.AddComponentParameter(126, "ValueChanged", EventCallback.Factory.Create<Guid>(this, cellId => OnCellSelectedAsync(cellId)));
		builder.AddComponentParameter(127, "TextSelector", (Func<(ExperimentCellGroupDto Group, ExperimentTestCellDto Cell), string>)(cellInfo => cellInfo.Cell.CellTag));
		builder.AddComponentParameter(128, "ValueSelector", (Func<(ExperimentCellGroupDto Group, ExperimentTestCellDto Cell), Guid>)(cellInfo => cellInfo.Cell.TestCellId));
		builder.AddComponentParameter(129, "InputSize", (InputSize?)InputSize.Small);
		builder.AddComponentParameter(130, "Nullable", (bool?)false);
		builder.AddComponentParameter(131, "CssClass", "flex-grow-1 flex-nowrap-input-group");
		builder.AddAttribute(132, "InputGroupStartTemplate", (RenderFragment)BuildPreviousButtons);
		builder.AddAttribute(155, "InputGroupEndTemplate", (RenderFragment)BuildNextButtons);
		builder.CloseComponent();
	}

	/// <summary>
	/// Left side from outer to inner: group, script, cell; BuildNextButtons mirrors this order, and
	/// only the two cell buttons carry the ctrl-alt arrow hotkeys.
	/// </summary>
	private void BuildPreviousButtons(RenderTreeBuilder builder)
	{
		builder.OpenComponent<ElButton>(133);
		builder.AddComponentParameter(134, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToAdjacentGroupAsync(false)));
		builder.AddComponentParameter(135, "Icon", FontAwesomeIcon.ChevronsLeft.MakeSolid());
		builder.AddComponentParameter(136, "Color", ThemeColor.Light);
		builder.AddComponentParameter(137, "Enabled", CanNavigateGroup());
		builder.AddComponentParameter(138, "Size", ButtonSize.Small);
		builder.CloseComponent();

		builder.OpenComponent<ElButton>(140);
		builder.AddComponentParameter(141, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToAdjacentScriptAsync(false)));
		builder.AddComponentParameter(142, "Icon", FontAwesomeIcon.AnglesLeft);
		builder.AddComponentParameter(143, "Color", ThemeColor.Light);
		builder.AddComponentParameter(144, "Enabled", CanNavigateScript());
		builder.AddComponentParameter(145, "Size", ButtonSize.Small);
		builder.CloseComponent();

		builder.OpenComponent<ElButton>(147);
		builder.AddComponentParameter(148, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToAdjacentCellAsync(false)));
		builder.AddComponentParameter(149, "Icon", FontAwesomeIcon.AngleLeft);
		builder.AddComponentParameter(150, "Color", ThemeColor.Light);
		builder.AddComponentParameter(151, "Hotkey", "arrowleft");
		builder.AddComponentParameter(152, "HotkeyModifier", "ctrl-alt");
		builder.AddComponentParameter(153, "Enabled", CanNavigateToAdjacentCell());
		builder.AddComponentParameter(154, "Size", ButtonSize.Small);
		builder.CloseComponent();
	}

	private void BuildNextButtons(RenderTreeBuilder builder)
	{
		builder.OpenComponent<ElButton>(156);
		builder.AddComponentParameter(157, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToAdjacentCellAsync(true)));
		builder.AddComponentParameter(158, "Icon", FontAwesomeIcon.AngleRight);
		builder.AddComponentParameter(159, "Color", ThemeColor.Light);
		builder.AddComponentParameter(160, "Hotkey", "arrowright");
		builder.AddComponentParameter(161, "HotkeyModifier", "ctrl-alt");
		builder.AddComponentParameter(162, "Enabled", CanNavigateToAdjacentCell());
		builder.AddComponentParameter(163, "Size", ButtonSize.Small);
		builder.CloseComponent();

		builder.OpenComponent<ElButton>(165);
		builder.AddComponentParameter(166, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToAdjacentScriptAsync(true)));
		builder.AddComponentParameter(167, "Icon", FontAwesomeIcon.AnglesRight);
		builder.AddComponentParameter(168, "Color", ThemeColor.Light);
		builder.AddComponentParameter(169, "Enabled", CanNavigateScript());
		builder.AddComponentParameter(170, "Size", ButtonSize.Small);
		builder.CloseComponent();

		builder.OpenComponent<ElButton>(172);
		builder.AddComponentParameter(173, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToAdjacentGroupAsync(true)));
		builder.AddComponentParameter(174, "Icon", FontAwesomeIcon.ChevronsRight.MakeSolid());
		builder.AddComponentParameter(175, "Color", ThemeColor.Light);
		builder.AddComponentParameter(176, "Enabled", CanNavigateGroup());
		builder.AddComponentParameter(177, "Size", ButtonSize.Small);
		builder.CloseComponent();
	}

	/// <summary>
	/// Static legend that pairs each icon pair with the level it navigates, matching the buttons
	/// built around the cell selector.
	/// </summary>
	private void BuildNavigationTooltip(RenderTreeBuilder builder)
	{
		builder.OpenElement(179, "div");
		builder.AddAttribute(180, "class", "d-flex flex-column gap-1 text-start");
		builder.AddMarkupContent(181, "<div><strong>Navigate between Data Views</strong></div>");

		builder.OpenElement(182, "div");
		builder.AddAttribute(183, "class", "d-flex align-items-center gap-1");
		builder.OpenComponent<HxIcon>(184);
		builder.AddComponentParameter(185, "Icon", FontAwesomeIcon.AngleLeft);
		builder.CloseComponent();
		builder.OpenComponent<HxIcon>(187);
		builder.AddComponentParameter(188, "Icon", FontAwesomeIcon.AngleRight);
		builder.CloseComponent();
		builder.AddMarkupContent(189, "Change <strong>Cell</strong>");
		builder.CloseElement();

		builder.OpenElement(192, "div");
		builder.AddAttribute(193, "class", "d-flex align-items-center gap-1");
		builder.OpenComponent<HxIcon>(194);
		builder.AddComponentParameter(195, "Icon", FontAwesomeIcon.AnglesLeft);
		builder.CloseComponent();
		builder.OpenComponent<HxIcon>(197);
		builder.AddComponentParameter(198, "Icon", FontAwesomeIcon.AnglesRight);
		builder.CloseComponent();
		builder.AddMarkupContent(199, "Change <strong>Script</strong>");
		builder.CloseElement();

		builder.OpenElement(202, "div");
		builder.AddAttribute(203, "class", "d-flex align-items-center gap-1");
		builder.OpenComponent<HxIcon>(204);
		builder.AddComponentParameter(205, "Icon", FontAwesomeIcon.ChevronsLeft.MakeSolid());
		builder.CloseComponent();
		builder.OpenComponent<HxIcon>(207);
		builder.AddComponentParameter(208, "Icon", FontAwesomeIcon.ChevronsRight.MakeSolid());
		builder.CloseComponent();
		builder.AddMarkupContent(209, "Change <strong>Group</strong>");
		builder.CloseElement();

		builder.AddMarkupContent(211, "Navigation only works with executed scripts.");
		builder.CloseElement();
	}

	/// <summary>
	/// The tab ids Charts, Logs, Data and Information are the values stored in the ActiveTab
	/// setting; the Information tab exists only while a slot is selected.
	/// </summary>
	private void BuildTabContents(RenderTreeBuilder builder)
	{
		builder.OpenComponent<ElTab>(213);
		builder.AddComponentParameter(214, "Title", "Charts");
		builder.AddComponentParameter(215, "Id", "Charts");
		builder.AddComponentParameter(216, "Hotkey", "1");
		builder.AddComponentParameter(217, "HotkeyModifier", "alt");
		builder.AddComponentParameter(218, "ContentCssClass", "data-view-page__tab-content bg-white flex-grow-1 d-flex flex-column");
		builder.AddComponentParameter(219, "TitleCssClass", "data-view-page__tab-title-charts");
		builder.AddAttribute(220, "Content", (RenderFragment)BuildChartsTab);
		builder.CloseComponent();

		builder.OpenComponent<ElTab>(229);
		builder.AddComponentParameter(230, "Id", "Logs");
		builder.AddComponentParameter(231, "Hotkey", "2");
		builder.AddComponentParameter(232, "HotkeyModifier", "alt");
		builder.AddComponentParameter(233, "ContentCssClass", "data-view-page__tab-content bg-white flex-grow-1 d-flex flex-column");
		builder.AddAttribute(234, "TitleTemplate", (RenderFragment)BuildLogsTabTitle);
		builder.AddAttribute(241, "Content", (RenderFragment)(logs =>
		{
			logs.OpenElement(242, "div");
			logs.AddAttribute(243, "class", "data-view-page__sidebar d-flex flex-column flex-grow-1");
			logs.AddAttribute(244, "style", "order: -1");
			logs.OpenComponent<ScriptLogBig>(245);
			logs.AddComponentParameter(246, "CssClass", "border p-2 rounded-1 flex-grow-1");
			logs.AddComponentParameter(247, "DataView", _dataView);
			logs.AddComponentParameter(248, "FocusOnScriptExecutionOrSlotId", (Guid?)ScriptExecutionId);
			logs.CloseComponent();
			logs.CloseElement();
		}));
		builder.CloseComponent();

		builder.OpenComponent<ElTab>(250);
		builder.AddComponentParameter(251, "Id", "Data");
		builder.AddComponentParameter(252, "Hotkey", "3");
		builder.AddComponentParameter(253, "HotkeyModifier", "alt");
		builder.AddComponentParameter(254, "ContentCssClass", "data-view-page__tab-content bg-white flex-grow-1 d-flex flex-column");
		builder.AddAttribute(255, "TitleTemplate", (RenderFragment)(title => title.AddContent(256, "Raw Data")));
		builder.AddAttribute(257, "Content", (RenderFragment)(data =>
		{
			data.OpenElement(258, "div");
			data.AddAttribute(259, "class", "data-view-page__sidebar d-flex flex-column flex-grow-1");
			data.AddAttribute(260, "style", "order: -1");
			// OutputFile needs both the execution id and the data view, so the Raw Data tab stays
			// an empty container until both are known.
			if (_singleCellScriptExecution is not null && _dataView is not null)
			{
				data.OpenComponent<OutputFile>(261);
				data.AddComponentParameter(262, "ScriptExecutionId", _singleCellScriptExecution.Id);
				data.AddComponentParameter(263, "DataView", _dataView);
				data.CloseComponent();
			}
			data.CloseElement();
		}));
		builder.CloseComponent();

		if (_selectedSlot is not null)
		{
			builder.OpenComponent<ElTab>(264);
			builder.AddComponentParameter(265, "Id", "Information");
			builder.AddComponentParameter(266, "Hotkey", "4");
			builder.AddComponentParameter(267, "HotkeyModifier", "alt");
			builder.AddComponentParameter(268, "ContentCssClass", "data-view-page__tab-content bg-white flex-grow-1 d-flex flex-column");
			builder.AddAttribute(269, "TitleTemplate", (RenderFragment)(title => title.AddContent(270, "Information")));
			builder.AddAttribute(271, "Content", (RenderFragment)(information =>
			{
				information.OpenComponent<ScrollBarEnabledFullSizeDiv>(272);
				information.AddComponentParameter(273, "CssClass", "data-view-page__sidebar");
				information.AddAttribute(274, "ChildContent", (RenderFragment)(details =>
				{
					details.OpenElement(275, "div");
					details.AddAttribute(276, "class", "p-2");
					details.OpenComponent<ScriptExecutionDetails>(277);
					// Uses the routed id, which equals the selected slot's execution id whenever
					// this tab is rendered.
					details.AddComponentParameter(278, "ScriptExecutionId", ScriptExecutionId);
					details.CloseComponent();
					details.CloseElement();
				}));
				information.CloseComponent();
			}));
			builder.CloseComponent();
		}
	}

	/// <summary>
	/// Changes to the chart area settings are persisted, while changes to the chart selection only
	/// update the shared list and rerender.
	/// </summary>
	private void BuildChartsTab(RenderTreeBuilder builder)
	{
		if (_dataView is null)
		{
			return;
		}

		builder.OpenComponent<DataViewPageChartsArea>(221);
		builder.AddComponentParameter(222, "DataView", _dataView);
		builder.AddComponentParameter(223, "SingleCellSlot", _selectedSlot);
		builder.AddComponentParameter(224, "UiSettings", _dataViewUiSettings!.ChartsArea);
		builder.AddComponentParameter(225, "UiSettingsChanged", EventCallback.Factory.Create<DataViewPageChartsAreaUiSettings>(this, value =>
		{
			_dataViewUiSettings!.ChartsArea = value;
			return SaveUiSettingsAsync();
		}));
		builder.AddComponentParameter(226, "SelectedCharts", _selectedCharts);
		builder.AddComponentParameter(227, "SelectedChartsChanged", EventCallback.Factory.Create<List<ElChartViewModel>>(this, value =>
		{
			_selectedCharts = value;
			Rerender();
		}));
		builder.CloseComponent();
	}

	/// <summary>
	/// Adds a warning icon before the title while the execution has any warning or error that is
	/// not yet confirmed; its text color comes from the execution.
	/// </summary>
	private void BuildLogsTabTitle(RenderTreeBuilder builder)
	{
		builder.OpenElement(235, "div");
		builder.AddAttribute(236, "class", "d-flex gap-1");
		if (_singleCellScriptExecution is not null
		    && (_singleCellScriptExecution.HasNotConfirmedWarnings || _singleCellScriptExecution.HasNotConfirmedErrors))
		{
			builder.OpenComponent<HxIcon>(237);
			builder.AddComponentParameter(238, "Icon", FontAwesomeIcon.TriangleExclamation.MakeSolid());
			builder.AddComponentParameter(239, "CssClass", "align-self-center " + _singleCellScriptExecution.GetCssClassTextColorForNotification());
			builder.CloseComponent();
		}
		builder.AddMarkupContent(240, "Script Logs");
		builder.CloseElement();
	}

	/// <summary>
	/// Runs again whenever the route id changes while the component is reused, such as after a
	/// cell, script or group navigation.
	/// </summary>
	protected override async Task OnParametersSetAsync()
	{
		_pageLoadState = PageLoadState.IsLoading;

		// While this await is pending, Blazor's intermediate render is skipped unless the flag is
		// already set, except for the component's first render, which ComponentBase always
		// performs.
		var resolveResult = await ErrorHandledServerConnection.QueryAsync(new GetSingleCellDataViewForScriptExecutionQuery
		{
			ScriptExecutionId = ScriptExecutionId,
		}).ConfigureAwait(false);

		// A missing value, whether from an unknown execution or a failed query, shows the
		// not-found state; no subscription is made in that case.
		if(resolveResult.Value is null)
		{
			_pageLoadState = PageLoadState.NotFound;
			_shouldRender = true;
			return;
		}

		// Only the data view id is taken from the result; all displayed data arrives later through
		// the subscription callback.
		Subscribe(resolveResult.Value.DataViewId);
		_shouldRender = true;
	}

	/// <summary>
	/// Uses the same routed-id match as LateExperimentSubscribe, so both agree on which slot is
	/// current.
	/// </summary>
	private void FindSelectedSlot()
	{
		_selectedSlot = _dataView?.ResolvedSlots.FirstOrDefault(i => i.ScriptExecution.Id == ScriptExecutionId);
	}

	/// <summary>
	/// Disposes the old experiment and data view subscriptions first, so only the subscription for
	/// the new id keeps writing to the fields; the single-cell subscription is handled in
	/// RenewSingleCellSubscriptionIfNeeded.
	/// </summary>
	private void Subscribe(Guid id)
	{
		_experimentSubscription?.Dispose();
		_subscription?.Dispose();

		var query = new GetDataViewQuery
		{
			DataViewId = id,
		};

		_subscription = MappedServerConnection
			.Subscribe(query)
			.SubscribeResult(async i =>
			{
				// Set to Loaded first and downgraded to NotFound just below when the push carries
				// no data view.
				_pageLoadState = PageLoadState.Loaded;

				_dataView = i.Item;

				if (_dataView is null)
				{
					_pageLoadState = PageLoadState.NotFound;
				}

				// Must run before the next two calls, because both depend on the selected slot
				// computed from the fresh data view.
				FindSelectedSlot();
				RenewSingleCellSubscriptionIfNeeded();

				LateExperimentSubscribe();

				// Awaited before the render request, because BuildPageContent shows nothing until
				// the settings exist.
				await LoadUiSettingsAsync().ConfigureAwait(false);

				_shouldRender = true;
				StateHasChanged();
			}, "data view subscription");
	}

	protected override bool ShouldRender()
	{
		return _shouldRender;
	}

	protected override void OnAfterRender(bool firstRender)
	{
		_shouldRender = false;
	}

	/// <summary>
	/// Requires loaded settings; it saves them with their own DataViewId and ToDefault() value,
	/// then forces a render because the settings feed the tab panel and charts area.
	/// </summary>
	private async Task SaveUiSettingsAsync()
	{
		await UiSettingsService.SaveAsync(_dataViewUiSettings!.DataViewId, _dataViewUiSettings, _dataViewUiSettings!.ToDefault()).ConfigureAwait(false);
		_shouldRender = true;
		StateHasChanged();
	}

	/// <summary>
	/// Loads from storage only when no settings exist yet or the data view id changed; later pushes
	/// for the same data view just reconcile the existing settings with the data view and skip
	/// saving.
	/// </summary>
	private async Task LoadUiSettingsAsync()
	{
		if (_dataView is null)
		{
			_dataViewUiSettings = null;
			return;
		}

		if (_dataViewUiSettings == null ||
		    _dataViewUiSettings.DataViewId != _dataView.Id)
		{
			_dataViewUiSettings = await UiSettingsService.LoadOrDefaultAsync<SingleCellDataViewUiSettings>(_dataView.Id).ConfigureAwait(false);

			// Defaults used when nothing is stored: legend shown, and below, the Charts tab
			// active.
			_dataViewUiSettings ??= new()
			{
				ChartsArea = new()
				{
					IsShowingLegend = true
				}
			};

			// Stamped on load so the comparison above recognizes the next push for the same data
			// view.
			_dataViewUiSettings.DataViewId = _dataView.Id;
			_dataViewUiSettings.ActiveTab ??= "Charts";

			DataViewUiSettingsHelper.ModifySettingsWithCurrentDataView(_dataView, _dataViewUiSettings);
			// Saved right away, so the defaults and reconciled values are stored for this data
			// view id.
			await SaveUiSettingsAsync().ConfigureAwait(false);
		}
		else
		{
			DataViewUiSettingsHelper.ModifySettingsWithCurrentDataView(_dataView, _dataViewUiSettings);
		}
	}

	/// <summary>
	/// Called on every data view push; for a SingleCell view with a matching slot it disposes and
	/// recreates the experiment subscription each time, otherwise it drops the subscription and
	/// clears the experiment.
	/// </summary>
	private void LateExperimentSubscribe()
	{
		if (_dataView?.Type == DataViewTypeDto.SingleCell)
		{
			var slot = _dataView.ResolvedSlots.FirstOrDefault(rs => rs.ScriptExecution.Id == ScriptExecutionId);
			if (slot?.ScriptExecution != null)
			{
				_experimentSubscription?.Dispose();
				_experimentSubscription = MappedServerConnection
					.Subscribe(new GetExperimentQuery
					{
						ExperimentId = slot.ScriptExecution.Experiment.ExperimentId,
						WithProgressPatches = false, // Nepotřebuji průběh
					})
					.SubscribeResult(i =>
					{
						// Every experiment push replaces the snapshot used by the context sidebar
						// and by all navigation and enable checks.
						_experiment = i.Item;
						_shouldRender = true;
						StateHasChanged();
					}, "subscribe to experiment for data view sidebar");
			}
			else
			{
				_experimentSubscription?.Dispose();
				_experiment = null;
			}
		}
		else
		{
			_experimentSubscription?.Dispose();
			_experiment = null;
		}
	}

	/// <summary>
	/// Keeps at most one live subscription to the selected slot's execution: it unsubscribes when
	/// there is no data view, no slot, or the view is not SingleCell, keeps the current
	/// subscription when the id is unchanged, and otherwise resubscribes.
	/// </summary>
	private void RenewSingleCellSubscriptionIfNeeded()
	{
		var execution = _selectedSlot?.ScriptExecution;
		var executionId = _selectedSlot?.ScriptExecution.Id;

		if (_dataView is null || execution is null || _dataView.Type != DataViewTypeDto.SingleCell || executionId is null)
		{
			// Unsubscribe
			_subscriptionSingleCellExecution?.Dispose();
			_subscriptionSingleCellExecution = null;
			return;
		}

		// Have already subscribed
		if (_singleCellScriptExecution?.Id == executionId)
		{
			// The id test compares against the last stored execution, so repeated data view pushes
			// for the same slot do not resubscribe.
			return;
		}

		// Resubscribe
		_subscriptionSingleCellExecution?.Dispose();

		// Seeded with the slot's copy so the toolbar can render before the server's first push
		// arrives.
		_singleCellScriptExecution = execution;

		var query = new GetScriptExecutionQuery
		{
			ScriptExecutionId = executionId.Value,
			WithProgressPatches = false, // Nepotřebuji průběh
		};

		_subscriptionSingleCellExecution = MappedServerConnection
			.Subscribe(query)
			.SubscribeResult(i => {
				_singleCellScriptExecution = i.Item;
				_shouldRender = true;
				StateHasChanged();

				return Task.CompletedTask;
			}, "single cell data view script execution subscription");
	}

	/// <summary>
	/// Throws when no execution is loaded; the button is only built when one exists. Sends a stop
	/// for this single execution id.
	/// </summary>
	private async Task OnStopOneScriptAsync()
	{
		var scriptExecution = _singleCellScriptExecution
		?? throw new ArgumentNullException(nameof(_singleCellScriptExecution));

		await ErrorHandledServerConnection.ExecuteAsync(new StopExperimentCommand
		{
			ScriptExecutionIds = [scriptExecution.Id],
		}, "Stop one script").ConfigureAwait(false);
	}

	/// <summary>
	/// Queries the experiment afresh instead of using the subscribed snapshot, then stops the
	/// executions in this execution's group and test cell whose state is stoppable.
	/// </summary>
	private async Task OnStopScriptsOnCellAsync()
	{
		var execution = _singleCellScriptExecution
			?? throw new ArgumentNullException(nameof(_singleCellScriptExecution));

		var experimentResult = await ErrorHandledServerConnection.QueryAsync(new GetExperimentQuery
		{
			ExperimentId = execution.Experiment.ExperimentId,
		}).ConfigureAwait(false);

		// Surfaces a failed query as an exception, so no stop command is sent with stale data.
		experimentResult.ThrowOnError("Get experiment");

		if (experimentResult.Value is null)
		{
			throw new ArgumentNullException(nameof(experimentResult));
		}

		// When the group or cell is missing the chain yields null and falls back to an empty set;
		// for example, a cell with executions in Running, Finished and Queued states sends only
		// the ids whose state reports stoppable.
		var executionsToStop = experimentResult.Value.Groups
			.FirstOrDefault(i => i.Id == execution.Experiment.ExperimentCellGroupId)?
			.Cells.FirstOrDefault(i => i.TestCellId == execution.TestCell.TestCellId)?
			.Executions
			.Where(i => i.ScriptExecutionState.IsStoppable())
			?? [];

		await ErrorHandledServerConnection.ExecuteAsync(new StopExperimentCommand
		{
			ScriptExecutionIds = [.. executionsToStop.Select(i => i.ScriptExecutionId)],
		}, "Stop all scripts for test cell").ConfigureAwait(false);
	}

	/// <summary>
	/// Each subscription is disposed independently; fields that were never set are skipped by the
	/// conditional calls.
	/// </summary>
	public void Dispose()
	{
		_subscription?.Dispose();
		_experimentSubscription?.Dispose();
		_subscriptionSingleCellExecution?.Dispose();
	}

	/// <summary>
	/// Used by callbacks that change displayed state without saving settings, such as the chart
	/// selection.
	/// </summary>
	private void Rerender()
	{
		_shouldRender = true;
		StateHasChanged();
	}

	/// <summary>
	/// Needs the experiment and a slot; when the group containing the routed execution is found, it
	/// requires more than one cell in that group, otherwise more than one cell across all groups.
	/// </summary>
	private bool CanNavigateToAdjacentCell()
	{
		if (_experiment is null || _selectedSlot is null)
		{
			return false;
		}
		var currentGroup = GetCurrentGroup();
		if (currentGroup is not null)
		{
			return currentGroup.Cells.Length > 1;
		}
		return _experiment.Groups.SelectMany(g => g.Cells).ToList().Count > 1;
	}

	/// <summary>
	/// Flattens the groups in order and pairs each cell with its group, keeping only cells that
	/// have an execution of the selected slot's script id; it is empty without an experiment or a
	/// slot.
	/// </summary>
	private List<(ExperimentCellGroupDto Group, ExperimentTestCellDto Cell)> GetCellsForScript()
	{
		if (_experiment is null || _selectedSlot is null)
		{
			return [];
		}

		var scriptId = _selectedSlot.ScriptExecution.Script.ScriptId;

		return _experiment.Groups.SelectMany(g =>
				g.Cells.Where(c => c.Executions.Any(e => e.Script.Id == scriptId))
					.Select(c => (g, c)))
			.ToList();
	}

	/// <summary>
	/// Moves through the GetCellsForScript list with wrap-around; with three cells, next from index
	/// 2 goes to index 0 and previous from index 0 goes to index 2.
	/// </summary>
	private async Task NavigateToAdjacentCellAsync(bool next)
	{
		if(!CanNavigateToAdjacentCell() ||
		   _selectedSlot is null)
		{
			return;
		}

		var cells = GetCellsForScript();
		// A result of -1 means the current cell did not run this script, in which case there is
		// nothing to step from.
		var currentIndex = cells.FindIndex(c => c.Cell.TestCellId == _selectedSlot.ScriptExecution.TestCell.TestCellId);
		if (currentIndex == -1)
		{
			return;
		}

		var nextIndex = next ? currentIndex + 1 : currentIndex - 1;
		if (nextIndex < 0)
		{
			nextIndex = cells.Count - 1;
		}
		else if (nextIndex >= cells.Count)
		{
			nextIndex = 0;
		}

		await NavigateToCellAsync(cells[nextIndex]).ConfigureAwait(false);
	}

	/// <summary>
	/// Looks up the execution of the same script id in the target cell and navigates to its page; a
	/// cell without that script leaves the page unchanged.
	/// </summary>
	private async Task NavigateToCellAsync((ExperimentCellGroupDto Group, ExperimentTestCellDto Cell) cellInfo)
	{
		if (_selectedSlot is null)
		{
			return;
		}

		var scriptId = _selectedSlot.ScriptExecution.Script.ScriptId;

		var execution = cellInfo.Cell.Executions.FirstOrDefault(e => e.Script.Id == scriptId);

		if (execution is not null)
		{
			await NavigationManager.NavigateAsync(ElNavigationTargets.GetSingleCellDataViewNavigationPath(execution.ScriptExecutionId)).ConfigureAwait(false);
		}
	}

	/// <summary>
	/// Finds the group by searching for the routed execution id among the experiment's executions,
	/// not by the slot's group id.
	/// </summary>
	private ExperimentCellGroupDto? GetCurrentGroup()
	{
		if (_experiment is null || _selectedSlot is null)
		{
			return null;
		}

		return _experiment.Groups.FirstOrDefault(g => g.Cells.Any(c => c.Executions.Any(e => e.ScriptExecutionId == ScriptExecutionId)));
	}

	/// <summary>
	/// Enabled when the current cell has more than one execution; a missing cell makes the lifted
	/// comparison of null with 1 false.
	/// </summary>
	private bool CanNavigateScript()
	{
		var currentGroup = GetCurrentGroup();
		if (currentGroup is null || _selectedSlot is null)
		{
			return false;
		}

		var currentCell = currentGroup.Cells.FirstOrDefault(c => c.TestCellId == _selectedSlot.ScriptExecution.TestCell.TestCellId);
		return currentCell?.Executions.Length > 1;
	}

	/// <summary>
	/// Group stepping wraps, so two groups are enough for it to be useful.
	/// </summary>
	private bool CanNavigateGroup()
	{
		return _experiment is not null && _experiment.Groups.Length > 1;
	}

	/// <summary>
	/// Steps through the current cell's executions in their array order with wrap-around, finding
	/// the current position by script id.
	/// </summary>
	private async Task NavigateToAdjacentScriptAsync(bool next)
	{
		var currentGroup = GetCurrentGroup();
		if (currentGroup is null || _selectedSlot is null)
		{
			return;
		}

		var currentCell = currentGroup.Cells.FirstOrDefault(c => c.TestCellId == _selectedSlot.ScriptExecution.TestCell.TestCellId);
		if (currentCell is null)
		{
			return;
		}

		var executions = currentCell.Executions;
		var currentScriptId = _selectedSlot.ScriptExecution.Script.ScriptId;
		var currentIndex = Array.FindIndex(executions, e => e.Script.Id == currentScriptId);

		if (currentIndex == -1)
		{
			return;
		}

		var nextIndex = next ? currentIndex + 1 : currentIndex - 1;
		if (nextIndex < 0)
		{
			nextIndex = executions.Length - 1;
		}
		else if (nextIndex >= executions.Length)
		{
			nextIndex = 0;
		}

		var targetExecution = executions[nextIndex];
		await NavigationManager.NavigateAsync(ElNavigationTargets.GetSingleCellDataViewNavigationPath(targetExecution.ScriptExecutionId)).ConfigureAwait(false);
	}

	/// <summary>
	/// Steps to the neighboring group, with wrap-around, using the slot's group id, then picks the
	/// execution to open in that group.
	/// </summary>
	private async Task NavigateToAdjacentGroupAsync(bool next)
	{
		if (_experiment is null || _selectedSlot is null)
		{
			return;
		}

		var groups = _experiment.Groups;
		var currentGroupId = _selectedSlot.ScriptExecution.Experiment.ExperimentCellGroupId;
		var currentIndex = Array.FindIndex(groups, g => g.Id == currentGroupId);

		if (currentIndex == -1)
		{
			return;
		}

		var nextIndex = next ? currentIndex + 1 : currentIndex - 1;
		if (nextIndex < 0)
		{
			nextIndex = groups.Length - 1;
		}
		else if (nextIndex >= groups.Length)
		{
			nextIndex = 0;
		}

		var targetGroup = groups[nextIndex];
		var currentCellId = _selectedSlot.ScriptExecution.TestCell.TestCellId;
		var currentScriptName = _selectedSlot.ScriptExecution.Script.ScriptName;

		// Fallback order: the same cell running a script of the same name, then any cell running
		// that script name, then the same cell's first execution, then the first execution of the
		// first cell that has one; scripts are matched by name here, not by id.
		var compatibleExecution = targetGroup.Cells
			.FirstOrDefault(c => c.TestCellId == currentCellId)?.Executions
			.FirstOrDefault(e => e.Script.ScriptName == currentScriptName) ??
			targetGroup.Cells
				.SelectMany(c => c.Executions)
				.FirstOrDefault(e => e.Script.ScriptName == currentScriptName) ??
			targetGroup.Cells.FirstOrDefault(c => c.TestCellId == currentCellId)?.Executions.FirstOrDefault() ??
			targetGroup.Cells
				.Where(c => c.Executions.Length != 0)
				.Select(c => c.Executions.First())
				.FirstOrDefault();

		// Null only when no cell in the target group has any execution, in which case the page
		// stays where it is.
		if(compatibleExecution is null)
		{
			return;
		}

		await NavigationManager.NavigateAsync(ElNavigationTargets.GetSingleCellDataViewNavigationPath(compatibleExecution.ScriptExecutionId)).ConfigureAwait(false);
	}

	/// <summary>
	/// An id that is not in the list yields the default tuple with both members null, which is
	/// ignored.
	/// </summary>
	private async Task OnCellSelectedAsync(Guid testCellId)
	{
		var cell = GetCellsForScript().FirstOrDefault(c => c.Cell.TestCellId == testCellId);
		if(cell.Group is null && cell.Cell is null)
		{
			return;
		}
		await NavigateToCellAsync(cell).ConfigureAwait(false);
	}

	/// <summary>
	/// Asks for confirmation first and sends the restart command only when the dialog result
	/// reports Successful; the id was captured when the button was clicked.
	/// </summary>
	private async Task OnRestartAsync(Guid scriptExecutionId)
	{
		var result = await DialogService.ShowDialogAsync<bool>(new RestartScriptExecutionDialog.RestartRequest(_singleCellScriptExecution));

		if (result.Successful)
		{
			await ErrorHandledServerConnection.ExecuteAsync(new RestartScriptExecutionsCommand([scriptExecutionId]), "Restart Script Execution");
		}
	}
}
