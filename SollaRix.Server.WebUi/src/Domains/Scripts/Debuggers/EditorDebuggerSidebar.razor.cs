/*
 * A Blazor sidebar that lets the user pick a test cell from the selected group and shows debugger
 * actions for the selected script's execution on that cell. OnParametersSetAsync resolves the
 * selection from the PreferredTestCellId parameter, then from browser local storage, then falls
 * back to the first cell. It saves the choice under a key scoped to experiment, group and script,
 * and reports it to the parent through PreferredTestCellIdChanged. Changing the dropdown goes
 * through the same save path. Restart fetches the execution from the server, asks for confirmation
 * in a dialog, and then sends the restart command.
 */
using System.Linq.Expressions;
using System.Reactive.Linq;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.Outputs;
using SollaRix.Server.Domain.Measurements.Contract.ScriptExecutions;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.Experiments.Controls.Dialogs;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Dialogs;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Navigations;
using SollaRix.Server.WebUi.Shared.TooltipsAndOthers;
using SollaRix.Server.WebUi.Utils;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace SollaRix.Server.WebUi.Domains.Scripts.Debuggers;

public class EditorDebuggerSidebar : ComponentBase
{
	[Parameter]
	public required ExperimentDto Experiment { get; set; }

	[Parameter]
	public required Guid SelectedGroupId { get; set; }

	[Parameter]
	public required Guid SelectedScriptId { get; set; }

	[Parameter]
	public Guid? PreferredTestCellId { get; set; }

	[Parameter]
	public EventCallback<Guid?> PreferredTestCellIdChanged { get; set; }

	/// <summary>
	/// Uses First, so an Experiment with no group matching SelectedGroupId throws
	/// InvalidOperationException wherever Group, Cells or Execution is read.
	/// </summary>
	private ExperimentCellGroupDto Group
		=> Experiment.Groups.First(g => g.Id == SelectedGroupId);

	/// <summary>
	/// A lazy query: each access re-filters the current Experiment, leaving out cells that were
	/// freed early.
	/// </summary>
	private IEnumerable<ExperimentTestCellDto> Cells
		=> Group.Cells.Where(i => !i.FreedEarly);

	/// <summary>
	/// Matches the selected cell by TestCellId against the current Cells, not by the stored
	/// instance. It is null when nothing is selected, when the cell is no longer in Cells, or when
	/// that cell has no execution of SelectedScriptId.
	/// </summary>
	private ExperimentScriptExecutionDto? Execution
		=> Cells.FirstOrDefault(c => c.TestCellId == _selectedTestCellId?.TestCellId)?.Executions.FirstOrDefault(e => e.Script.Id == SelectedScriptId);

	/// <summary>
	/// One key per experiment, group and script, so each script in each group remembers its own
	/// cell.
	/// </summary>
	private string StorageKey
		=> $"editor/debugger/selected-cell/{Experiment.Id}/{SelectedGroupId}/{SelectedScriptId}";

	/// <summary>
	/// Currently selected test cell. This is the primary source of truth.
	/// </summary>
	private ExperimentTestCellDto? _selectedTestCellId;

	/// <summary>
	/// An explicit PreferredTestCellId from the parent wins over the stored value. Local storage is
	/// read only when that parameter is null.
	/// </summary>
	protected override async Task OnParametersSetAsync()
	{
		await base.OnParametersSetAsync().ConfigureAwait(false);

		// Use PreferredTestCellId if provided, otherwise load from storage
		Guid? savedCellId = PreferredTestCellId ?? await LoadSelectedCellIdAsync().ConfigureAwait(false);

		// Find the cell matching the supplied ID
		if (savedCellId.HasValue)
		{
			// When an ID is given but matches no current cell, this sets the selection to null so
			// the fallback below picks the first cell. When no ID is available, the previous
			// selection stays untouched.
			_selectedTestCellId = Cells.FirstOrDefault(c => c.TestCellId == savedCellId.Value);
		}

		// If it was not found, keep current selection or use first cell
		_selectedTestCellId ??= Cells.FirstOrDefault(c => c.TestCellId == _selectedTestCellId?.TestCellId) ?? Cells.FirstOrDefault();

		// Auto-save storage
		await SaveSelectedCellIdAsync().ConfigureAwait(false);
	}

	/// <summary>
	/// Any failure of the JS call or of reading the stored value becomes null, which the caller
	/// treats as "no saved cell".
	/// </summary>
	private async Task<Guid?> LoadSelectedCellIdAsync()
	{
		try
		{
			return await JsRuntime.LoadFromLocalStorageByKeyAsync<Guid?>(StorageKey).ConfigureAwait(false);
		}
		catch (Exception)
		{
			return null;
		}
	}

	/// <summary>
	/// Does nothing without a selection. Otherwise it writes local storage every time. It raises
	/// the callback only when the parent's value differs, so the parent setting the parameter back
	/// leads to one more pass that stops here instead of looping.
	/// </summary>
	private async Task SaveSelectedCellIdAsync()
	{
		if (_selectedTestCellId != null)
		{
			await JsRuntime.StoreInLocalStorageByKeyAsync(StorageKey, _selectedTestCellId.TestCellId)
				.ConfigureAwait(false);

			if (PreferredTestCellId != _selectedTestCellId.TestCellId)
			{
				// Captures the ID in a local before the lambda, so the callback gets the value
				// chosen at this moment.
				var cellId = _selectedTestCellId.TestCellId;
				// Runs the callback through InvokeAsync because the ConfigureAwait(false) calls
				// above may resume off the renderer's synchronization context.
				await InvokeAsync(() => PreferredTestCellIdChanged.InvokeAsync(cellId)).ConfigureAwait(false);
			}
		}
	}

	/// <summary>
	/// Reads Executions from the selected cell instance, not from Execution. Each failed
	/// precondition throws, and the exception leaves the click handler.
	/// </summary>
	private async Task OnRestartAsync()
	{
		if (_selectedTestCellId == null) throw new Exception("No Test Cell selected.");

		// Find execution
		var execution = _selectedTestCellId.Executions.FirstOrDefault(i => i.Script.Id == SelectedScriptId);
		if (execution == null) throw new Exception("No Script Execution found for the selected Test Cell and Script.");

		// Reloads the execution from the server, because the restart dialog takes a full
		// ScriptExecutionDto rather than the list entry.
		var scriptExecutionResult = await ErrorHandledServerConnection.QueryAsync<ScriptExecutionDto>(new GetScriptExecutionQuery { ScriptExecutionId = execution.ScriptExecutionId }).ConfigureAwait(false);
		if (scriptExecutionResult.HasError)
		{
			throw new Exception("Failed to find script execution on restart in debugger " + scriptExecutionResult.ErrorReason);
		}

		if (scriptExecutionResult.Value == null)
		{
			throw new Exception("No script execution returned.");
		}

		var dialogResult = await DialogService.ShowDialogAsync<bool>(new RestartScriptExecutionDialog.RestartRequest(scriptExecutionResult.Value));

		// Only a confirmed dialog sends the command. The single ID is wrapped in a collection
		// because the command accepts several executions.
		if (dialogResult.Successful)
		{
			await ErrorHandledServerConnection.ExecuteAsync(new RestartScriptExecutionsCommand([scriptExecutionResult.Value.Id]), "Restart Script Execution for Debugger").ConfigureAwait(false);
		}
	}

	[Inject]
	private IJSRuntime JsRuntime { get; set; } = null!;

	[Inject]
	private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; } = null!;

	[Inject]
	private IDialogService DialogService { get; set; } = null!;

	/// <summary>
	/// Written by hand in the form of compiled Razor. The sequence numbers are fixed constants and
	/// must stay unique per position so the renderer diffs the tree correctly.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "editor-debugger-sidebar flex-grow-1 d-flex flex-column");

		builder.OpenElement(2, "div");
		builder.AddAttribute(3, "class", "flex-grow-1 d-flex flex-column gap-2");

		builder.OpenComponent<ElCollapse>(4);
		builder.AddComponentParameter(5, "TitleCss", "mb-0 underline-with-border");
		builder.AddComponentParameter(6, "ContentCss", "");
		// The collapse state is stored under this prefix; the empty key array means one shared
		// state for every experiment and script.
		builder.AddComponentParameter(7, "StorageKeyPrefix", new[] { "editor", "debugger", "collapse" });
		builder.AddComponentParameter(8, "StorageKey", Array.Empty<object>());
		builder.AddAttribute(9, "TitleTemplate", (RenderFragment)(__builder =>
		{
			__builder.AddMarkupContent(10, "<div class=\"d-flex align-items-center gap-2\"><span>Debugger</span></div>");
		}));

		builder.AddAttribute(11, "ContentTemplate", (RenderFragment)(__builder =>
		{
			__builder.OpenElement(12, "div");
			__builder.AddAttribute(13, "class", "d-flex flex-column gap-2 mt-2");

			__builder.OpenElement(14, "div");

			// The select appears only when at least one cell is left. Otherwise a hint stands in
			// its place.
			if (Cells.Any())
			{
				__builder.OpenComponent<HxSelect<ExperimentTestCellDto, ExperimentTestCellDto>>(15);
				__builder.AddComponentParameter(16, "Label", "Active Test Cell");
				__builder.AddComponentParameter(17, "Nullable", false);
				__builder.AddComponentParameter(18, "Data", Cells);
				__builder.AddComponentParameter(19, "TextSelector", (Func<ExperimentTestCellDto, string>)(type => type.CellTag));
				__builder.AddComponentParameter(20, "ValueSelector", (Func<ExperimentTestCellDto, ExperimentTestCellDto>)(i => i));
				__builder.AddComponentParameter(21, "Value", _selectedTestCellId);
				// A pick assigns the field first and then saves, so storage and the parent receive
				// the new cell.
				__builder.AddComponentParameter(22, "ValueChanged",
					EventCallback.Factory.Create<ExperimentTestCellDto>(this,
						EventCallback.Factory.CreateInferred<ExperimentTestCellDto>(this,
						async __value =>
						{
							_selectedTestCellId = __value;
							await SaveSelectedCellIdAsync().ConfigureAwait(false);
						},
						_selectedTestCellId)));
				// Blazor input components need ValueExpression to identify the bound field.
				__builder.AddComponentParameter(23, "ValueExpression", (Expression<Func<ExperimentTestCellDto>>)(() => _selectedTestCellId));
				__builder.CloseComponent();
			}
			else
			{
				__builder.OpenComponent<ElHint>(24);
				__builder.AddAttribute(25, "ChildContent", (RenderFragment)(__builder2 =>
				{
					__builder2.AddContent(26, "No Test Cell available");
				}));
				__builder.CloseComponent();
			}
			__builder.CloseElement(); // div

			// The toolbar needs an execution, because the export path and data view link are built
			// from it.
			if (Execution != null)
			{
				__builder.OpenComponent<MicrosoftLikeToolbar>(27);
				__builder.AddComponentParameter(28, "CssToolbar", "tiny border-0");
				__builder.AddAttribute(29, "ChildContent", (RenderFragment)(__builder3 =>
				{
					__builder3.OpenComponent<ElButton>(30);
					__builder3.AddComponentParameter(31, "Text", "Restart");
					__builder3.AddComponentParameter(32, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnRestartAsync));
					// Gives the restart action the keyboard shortcut "r".
					__builder3.AddComponentParameter(33, "Hotkey", "r");
					__builder3.AddComponentParameter(34, "Icon", FontAwesomeIcon.RotateExclamation);
					__builder3.CloseComponent();
					__builder3.AddMarkupContent(35, "\n\t\t\t\t\t\t\t");
					__builder3.OpenComponent<ElLinkButton>(36);
					__builder3.AddComponentParameter(37, "Text", "Exports");
					__builder3.AddComponentParameter(38, "Tooltip", "Open Exports for this Test Script");
					__builder3.AddComponentParameter(39, "NavigationPath", ElNavigationTargets.ExportsPagePath(Execution.RelativeExportPath));
					__builder3.AddComponentParameter(40, "Icon", FontAwesomeIcon.Folder);
					__builder3.AddComponentParameter(41, "Color", ThemeColor.None);
					__builder3.CloseComponent();
					__builder3.AddMarkupContent(42, "\n\t\t\t\t\t\t\t");
					__builder3.OpenComponent<ElLinkButton>(43);
					__builder3.AddComponentParameter(44, "Text", "Data View");
					__builder3.AddComponentParameter(45, "Tooltip", "Open Single Cell Data View");
					__builder3.AddComponentParameter(46, "NavigationPath", ElNavigationTargets.GetSingleCellDataViewNavigationPath(Execution.ScriptExecutionId));
					__builder3.AddComponentParameter(47, "Icon", FontAwesomeIcon.ChartLine);
					__builder3.AddComponentParameter(48, "Color", ThemeColor.None);
					__builder3.CloseComponent();
				}));
				__builder.CloseComponent();
			}

			__builder.CloseElement(); // div
		}));
		builder.CloseComponent();

		// Placed after the collapse rather than inside its content, so the status widget stays
		// visible when the Debugger section is collapsed.
		if (Execution != null)
		{
			builder.OpenComponent<DataViewScriptExecutionStatusWidgetWrapper>(49);
			builder.AddComponentParameter(50, "CssClass", "");
			builder.AddComponentParameter(51, "ScriptExecutionId", Execution.ScriptExecutionId);
			builder.CloseComponent();
		}

		// Closes the inner flex column first, then the outer sidebar element.
		builder.CloseElement();
		builder.CloseElement();

		builder.AddMarkupContent(52, "\n\n");

		// Renders the RestartScriptExecutionDialog, whose nested RestartRequest type is the
		// request OnRestartAsync passes to the dialog service.
		builder.OpenComponent<RestartScriptExecutionDialog>(53);
		builder.CloseComponent();
	}
}
