/*
 * Shows the slots of a data view in an editable Blazor grid, building the render tree in code
 * instead of markup. The grid reads its rows straight from DataView.Slots. A clicked row becomes
 * the selected slot, and that row's Name cell turns into a text input while its Data cell gains a
 * search box over script executions fetched through the generic API. Renaming a slot, assigning a
 * script execution or deleting a slot changes the DataView object in place and then raises
 * DataViewChanged with that same instance. RefreshTableAsync reloads the grid, but only once the
 * grid reference has been captured.
 */
using System.Linq.Expressions;
using Havit.Blazor.Components.Web.Bootstrap;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Domain.Measurements.Contract.ScriptExecutions;
using Havit.Blazor.Components.Web;
using SollaRix.Server.WebUi.Backend;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.Domain.Measurements.Contract;
namespace SollaRix.Server.WebUi.Domains.DataViews.DataSources.DataSourceGridSelection;

public class DataSourceSelectionGrid : ComponentBase
{
	/// <summary>
	/// Set by the reference capture in BuildRenderTree, so it stays null until the grid has
	/// rendered once.
	/// </summary>
	private HxGrid<DataViewSlotDto> _slotsDataGrid;
    [Inject] GenericApi Api { get; set; }
	/// <summary>
	/// The row being edited; the cell builders compare it by reference, so only that exact slot
	/// object from DataView.Slots shows the editors.
	/// </summary>
	private DataViewSlotDto _selectedSlot;

	[Parameter] public required DataViewDto DataView { get; set; }
	[Parameter] public EventCallback<DataViewDto> DataViewChanged { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<HxGrid<DataViewSlotDto>>(0);
		builder.AddComponentParameter(1, "DataProvider", new GridDataProviderDelegate<DataViewSlotDto>(GetGridDataAsync));
		builder.AddComponentParameter(2, "Responsive", (bool?)false);
		builder.AddComponentParameter(3, "SelectedDataItem", _selectedSlot);
		// The callback only stores the row, but because it is bound to this component Blazor
		// re-renders it afterwards, which rebuilds the cells in edit mode for the new row.
		builder.AddComponentParameter(4, "SelectedDataItemChanged", EventCallback.Factory.Create<DataViewSlotDto>(this, (DataViewSlotDto value) => { _selectedSlot = value; }));
		builder.AddAttribute(5, "Columns", (RenderFragment)BuildColumns);
		builder.AddComponentReferenceCapture(6, value => _slotsDataGrid = (HxGrid<DataViewSlotDto>)value);
		builder.CloseComponent();
	}

	private void BuildColumns(RenderTreeBuilder builder)
	{
		// Sequences 0, 10 and 20 leave room for the +1 and +2 frames BuildColumn adds, so the Data
		// column uses 10, 11 and 12 without overlapping its neighbours.
		BuildColumn(builder, 0, "Name", slot => cellBuilder => BuildNameCell(cellBuilder, slot));
		BuildColumn(builder, 10, "Data", slot => cellBuilder => BuildDataCell(cellBuilder, slot));
		BuildColumn(builder, 20, "Actions", slot => cellBuilder => BuildActionsCell(cellBuilder, slot));
	}

	private static void BuildColumn(RenderTreeBuilder builder, int sequence, string headerText, RenderFragment<DataViewSlotDto> itemTemplate)
	{
		builder.OpenComponent<HxGridColumn<DataViewSlotDto>>(sequence);
		builder.AddComponentParameter(sequence + 1, "HeaderText", headerText);
		builder.AddAttribute(sequence + 2, "ItemTemplate", itemTemplate);
		builder.CloseComponent();
	}

	private void BuildNameCell(RenderTreeBuilder builder, DataViewSlotDto slot)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "style", "display: flex; flex-direction: row; align-items: center; gap: 5px;");
		if (_selectedSlot == slot)
		{
			builder.OpenComponent<HxInputText>(2);
			builder.AddComponentParameter(3, "Value", slot.Name);
			builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, async (string value) =>
			{
				// The DTO is changed directly and the parent is notified on every value change of
				// the input.
				slot.Name = value;
				await SendUpdateAsync();
			}));
			builder.AddComponentParameter(5, "ValueExpression", (Expression<Func<string>>)(() => slot.Name));
			builder.CloseComponent();
		}
		else
		{
			builder.OpenElement(6, "span");
			builder.AddContent(7, slot.Name);
			builder.CloseElement();
		}
		builder.CloseElement();
	}

	private void BuildDataCell(RenderTreeBuilder builder, DataViewSlotDto slot)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "style", "display: flex; flex-direction: column; gap: 5px; align-items: stretch");
		if (_selectedSlot == slot)
		{
			builder.OpenComponent<HxSearchBox<ScriptExecutionDto>>(2);
			builder.AddComponentParameter(3, "DataProvider", new SearchBoxDataProviderDelegate<ScriptExecutionDto>(SearchScriptExecutionsAsync));
			builder.AddComponentParameter(4, "Placeholder", "Search for script data");
			// A minimum length of 0 lets a search run on empty input, and the 200 ms delay waits
			// for typing to pause before querying.
			builder.AddComponentParameter(5, "MinimumLength", (int?)0);
			builder.AddComponentParameter(6, "Delay", (int?)200);
			// The lambda captures this row's slot, so the picked execution is stored on the row
			// being rendered, not on whatever is selected later.
			builder.AddComponentParameter(7, "OnItemSelected", EventCallback.Factory.Create<ScriptExecutionDto>(this, (ScriptExecutionDto selected) => OnSearchScriptExecutionSelectedAsync(selected, slot)));
			builder.AddAttribute(8, "ItemTemplate", (RenderFragment<ScriptExecutionDto>)(dto => itemBuilder =>
			{
				itemBuilder.OpenElement(0, "div");
				BuildScriptExecutionInfo(itemBuilder, 1, dto.Experiment.ExperimentName, dto.Experiment.ExperimentCellGroupName, dto.Script.ScriptName, dto.TestCell.CellTag);
				itemBuilder.CloseElement();
			}));
			builder.AddAttribute(9, "DefaultContentTemplate", (RenderFragment)(contentBuilder =>
			{
				contentBuilder.AddMarkupContent(0, "<div class=\"p-2 text-muted\">Type the experiment name and hit Enter...</div>");
			}));
			builder.AddAttribute(10, "NotFoundTemplate", (RenderFragment)(notFoundBuilder =>
			{
				notFoundBuilder.OpenElement(0, "div");
				notFoundBuilder.AddAttribute(1, "class", "small py-2 px-3 text-muted");
				notFoundBuilder.OpenComponent<HxIcon>(2);
				notFoundBuilder.AddComponentParameter(3, "CssClass", "me-2");
				notFoundBuilder.AddComponentParameter(4, "Icon", (IconBase)FontAwesomeIcon.CircleInfo);
				notFoundBuilder.CloseComponent();
				notFoundBuilder.AddMarkupContent(5, "\n\tHit Enter or click the search icon to initiate search...\n");
				notFoundBuilder.CloseElement();
			}));
			builder.CloseComponent();
		}
		// Runs for every row with an assigned execution, selected or not, so the selected row
		// shows the search box above its current assignment.
		if (slot.ScriptExecution != null)
		{
			// Sequence 11 follows the search box frames 2 to 10.
			BuildScriptExecutionInfo(builder, 11, slot.ScriptExecution.Experiment.ExperimentName, slot.ScriptExecution.Experiment.ExperimentCellGroupName, slot.ScriptExecution.Script.ScriptName, slot.ScriptExecution.TestCell.CellTag);
		}
		builder.CloseElement();
	}

	private void BuildActionsCell(RenderTreeBuilder builder, DataViewSlotDto slot)
	{
		builder.OpenComponent<HxButton>(0);
		builder.AddComponentParameter(1, "Icon", (IconBase)FontAwesomeIcon.TrashCan);
		builder.AddComponentParameter(2, "Color", (ThemeColor?)ThemeColor.Danger);
		builder.AddComponentParameter(3, "Size", (ButtonSize?)ButtonSize.Small);
		builder.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleDeleteClickAsync(slot)));
		builder.CloseComponent();
	}

	private static void BuildScriptExecutionInfo(RenderTreeBuilder builder, int sequence, string? experimentName, string? cellGroupName, string? scriptName, string? cellTag)
	{
		// The region gives the helper its own sequence space, so its fixed numbers 0 to 34 cannot
		// clash with the caller's, whether it is called with 1 in the search item template or 11
		// in the Data cell.
		builder.OpenRegion(sequence);
		builder.OpenElement(0, "div");
		BuildIconLine(builder, 1, FontAwesomeIcon.ChartLine, experimentName);
		BuildIconLine(builder, 10, FontAwesomeIcon.Folder, cellGroupName);
		BuildIconLine(builder, 20, FontAwesomeIcon.Scroll, scriptName);
		BuildIconLine(builder, 30, FontAwesomeIcon.BatteryEmpty, cellTag);
		builder.CloseElement();
		builder.CloseRegion();
	}

	/// <summary>
	/// Uses sequence to sequence + 4, so callers step by 10; a null text leaves only the icon and
	/// the space.
	/// </summary>
	private static void BuildIconLine(RenderTreeBuilder builder, int sequence, IconBase icon, string? text)
	{
		builder.OpenElement(sequence, "div");
		builder.OpenComponent<HxIcon>(sequence + 1);
		builder.AddComponentParameter(sequence + 2, "Icon", icon);
		builder.CloseComponent();
		builder.AddMarkupContent(sequence + 3, " ");
		builder.AddContent(sequence + 4, text);
		builder.CloseElement();
	}

	/// <summary>
	/// Every parameter update reloads the grid from the current DataView.Slots.
	/// </summary>
	protected override async Task OnParametersSetAsync()
	{
		await RefreshTableAsync();
	}
	/// <summary>
	/// Ignores the request's paging and sorting and returns the whole array; an empty array gives
	/// an empty grid with TotalCount 0.
	/// </summary>
	private Task<GridDataProviderResult<DataViewSlotDto>> GetGridDataAsync(GridDataProviderRequest<DataViewSlotDto> request)
	{
		DataViewSlotDto[] slots = DataView.Slots;
		return Task.FromResult(new GridDataProviderResult<DataViewSlotDto>()
		{
			Data = slots,
			TotalCount = slots.Length
		});
	}

	private async Task HandleDeleteClickAsync(DataViewSlotDto slot)
	{
		if (DataView == null) { throw new NullReferenceException(nameof(DataView)); }
		// Builds a new array without the slot, using the default equality of DataViewSlotDto;
		// Except also returns each remaining slot only once.
		DataView.Slots = DataView.Slots.Except([slot]).ToArray();
		// The grid is refreshed first so the row disappears before the parent hears about the
		// change.
		await _slotsDataGrid.RefreshDataAsync();
		await SendUpdateAsync();
	}
	public async Task RefreshTableAsync()
	{
		// On the first parameter set the grid has not rendered yet, so the reference is null and
		// this returns; the grid then loads its own data on first render.
		if (_slotsDataGrid == null) { return; }
		await _slotsDataGrid.RefreshDataAsync();
	}

	private async Task<SearchBoxDataProviderResult<ScriptExecutionDto>> SearchScriptExecutionsAsync(SearchBoxDataProviderRequest request)
	{
		// The user's input is sent as the search string; a null response falls back to an empty
		// item list.
		ListResult<ScriptExecutionDto>? response = await Api.SendQueryAsync<ListResult<ScriptExecutionDto>>(
		new ListScriptExecutionsQuery()
		{
			SearchString = request.UserInput
		});

		return new SearchBoxDataProviderResult<ScriptExecutionDto>()
		{
			Data = response?.Items ?? []
		};

	}
	private async Task OnSearchScriptExecutionSelectedAsync(ScriptExecutionDto arg, DataViewSlotDto slot)
	{
		// The reference is stored first because the new name is generated from it and from the
		// whole data view.
		slot.ScriptExecution = arg.ToReference();
		slot.Name = DataSourceSelectionHelpers.GenerateNewNameForSlot(slot.ScriptExecution, DataView);
		await SendUpdateAsync();
	}

	/// <summary>
	/// Does not call StateHasChanged, so the edit controls move to the new slot only on the next
	/// render.
	/// </summary>
	public void SetSelected(DataViewSlotDto? newSlot)
	{
		_selectedSlot = newSlot;
	}
	public async Task SendUpdateAsync()
	{
		// Passes the same DataView instance that was changed in place.
		await DataViewChanged.InvokeAsync(DataView);
	}
}
