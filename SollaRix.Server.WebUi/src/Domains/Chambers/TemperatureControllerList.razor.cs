/*
 * Renders a page that lists temperature controllers in a grid and offers a toolbar to open,
 * create, edit, set the temperature of, and delete them. The grid pulls rows from an injected
 * subscription data provider. OnInitialized gives that provider a query factory that turns the
 * grid's search and paging into a ListTemperatureControllers request. The grid reports its
 * selection back into _selectedItems, and that array drives which toolbar buttons are enabled and
 * which items the dialogs receive. The dialogs are captured by reference while rendering, and
 * deletion sends a command through the injected server connection once the user confirms.
 */
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Dtos;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Requests;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Documentations;
using SollaRix.Server.WebUi.Domains.Chambers;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Controls.Grids;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Modals;
using SollaRix.Server.WebUi.Shared.Navigations;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Linq;

namespace SollaRix.Server.WebUi.Domains.Chambers;

[Route("/temperature-controllers")]
public class TemperatureControllerList : ComponentBase, IDisposable
{
	/// <summary>
	/// Starts empty, so every selection-dependent button is disabled until the grid reports a
	/// selection. The grid callback replaces the whole array rather than mutating it.
	/// </summary>
	private RuntimeTemperatureControllerDto[] _selectedItems = [];

	/// <summary>
	/// Assigned by the reference capture in RenderDialogs, so this and the two fields below stay
	/// null until the first render completes; default! only silences the nullable warning.
	/// </summary>
	private CreateOrUpdateTemperatureControllerDialog _createDialog = default!;
	private SetTemperatureControllerTemperatureDialog _setTemperatureDialog = default!;
	private ElDeleteDialog<RuntimeTemperatureControllerDto> _deleteDialog = default!;

	/// <summary>
	/// Returns the same literal as the Route attribute, so the two must be changed together.
	/// </summary>
	public static string BuildNavigationPath() => "/temperature-controllers";

	/// <summary>
	/// Sequence numbers are fixed literals that continue across the helper methods and fragments;
	/// the diffing relies on them staying constant for each source position, so keep them unchanged
	/// when editing.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<ElPageTitle>(0);
		builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Temperature Controllers")));
		builder.CloseComponent();
		builder.AddMarkupContent(3, "\n\n");

		builder.OpenComponent<MicrosoftLikeToolbar>(4);
		builder.AddComponentParameter(5, "CssToolbar", "sticky-top");
		builder.AddComponentParameter(6, "ShowBackButton", true);
		// The toolbar content is passed as a delegate, so _selectedItems is read each time the
		// toolbar renders, not once here.
		builder.AddAttribute(7, "ChildContent", (RenderFragment)RenderToolbarContent);
		builder.CloseComponent();
		builder.AddMarkupContent(45, "\n\n");

		builder.OpenElement(46, "div");
		builder.AddAttribute(47, "class", "p-2 bg-white border rounded d-flex flex-column gap-2");
		RenderGrid(builder);
		builder.AddMarkupContent(84, "\n\n\t");
		RenderDialogs(builder);
		builder.CloseElement();
	}

	private void RenderToolbarContent(RenderTreeBuilder toolbar)
	{
		toolbar.OpenComponent<ElLinkButton>(8);
		toolbar.AddComponentParameter(9, "Icon", FontAwesomeIcon.FolderOpen);
		toolbar.AddComponentParameter(10, "Text", "Open");
		toolbar.AddComponentParameter(11, "Enabled", _selectedItems.Length == 1);
		// With no selection, FirstOrDefault gives null and the path is built from a null id; the
		// Enabled rule above keeps the link inactive in that case.
		toolbar.AddComponentParameter(12, "NavigationPath", ElNavigationTargets.GetTemperatureControllerPageNavigationPath(_selectedItems.FirstOrDefault()?.Id));
		toolbar.CloseComponent();
		toolbar.AddMarkupContent(13, "\n\t");
		toolbar.OpenComponent<ElSeparator>(14);
		toolbar.CloseComponent();
		toolbar.AddMarkupContent(15, "\n\t");

		toolbar.OpenComponent<HxButton>(16);
		toolbar.AddComponentParameter(17, "Icon", FontAwesomeIcon.SquarePlus);
		toolbar.AddComponentParameter(18, "Text", "New");
		toolbar.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNewClickAsync));
		toolbar.CloseComponent();
		toolbar.AddMarkupContent(20, "\n\n\t");

		toolbar.OpenComponent<HxButton>(21);
		toolbar.AddComponentParameter(22, "Icon", FontAwesomeIcon.Gear);
		toolbar.AddComponentParameter(23, "Text", "Edit");
		// The && short-circuits, so Single() runs only when exactly one item is selected. For
		// example, with two items selected the length test fails and Single is never called.
		toolbar.AddComponentParameter(24, "Enabled", (bool?)(_selectedItems.Length == 1 && _selectedItems.Single().TemperatureController.Script is TemperatureControlScriptReferenceDto));
		toolbar.AddComponentParameter(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnEditClickAsync));
		toolbar.CloseComponent();
		toolbar.AddMarkupContent(26, "\n\n\t");

		toolbar.OpenComponent<HxButton>(27);
		toolbar.AddComponentParameter(28, "Icon", FontAwesomeIcon.TemperatureHalf);
		toolbar.AddComponentParameter(29, "Text", "Set Temperature");
		toolbar.AddComponentParameter(30, "Enabled", (bool?)(_selectedItems.Length == 1));
		// Relies on the Enabled rule above, because Single() throws for any count other than one.
		toolbar.AddComponentParameter(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _setTemperatureDialog.OpenAsync(_selectedItems.Single())));
		toolbar.CloseComponent();
		toolbar.AddMarkupContent(32, "\n\n\t");
		toolbar.OpenComponent<ElSeparator>(33);
		toolbar.CloseComponent();
		toolbar.AddMarkupContent(34, "\n\t");

		toolbar.OpenComponent<HxButton>(35);
		toolbar.AddComponentParameter(36, "Icon", FontAwesomeIcon.TrashCan);
		toolbar.AddComponentParameter(37, "Text", "Delete");
		// Any() is required because All() returns true on an empty array, which would otherwise
		// enable Delete with nothing selected. Every selected item must carry a script reference.
		toolbar.AddComponentParameter(38, "Enabled", (bool?)(_selectedItems.Any() && _selectedItems.All(s => s.TemperatureController.Script is TemperatureControlScriptReferenceDto)));
		toolbar.AddComponentParameter(39, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDeleteClickAsync));
		toolbar.CloseComponent();
		toolbar.AddMarkupContent(40, "\n\n\t");
		toolbar.OpenComponent<ElSeparator>(41);
		toolbar.CloseComponent();
		toolbar.AddMarkupContent(42, "\n\t");

		toolbar.OpenComponent<ElHelpButton>(43);
		toolbar.AddComponentParameter(44, "Documentation", DocumentationPaths.server_Temperature_Control_Control_Temperature_from_UI);
		toolbar.CloseComponent();
	}

	private void RenderGrid(RenderTreeBuilder builder)
	{
		builder.OpenComponent<ElGrid<RuntimeTemperatureControllerDto>>(48);
		builder.AddComponentParameter(49, "StateStorageKey", "temperature-controllers");
		// Rows are identified by their Id Guid.
		builder.AddComponentParameter(50, "ItemKeySelector", (Func<RuntimeTemperatureControllerDto, Guid>)(item => item.Id));
		builder.AddComponentParameter(51, "Settings", new ElGridSettings { EnableMultiSelect = true, EnableSearch = true });
		builder.AddComponentParameter(52, "DataProvider", (IElGridDataProvider<RuntimeTemperatureControllerDto>)DataProvider);
		builder.AddComponentParameter(53, "SelectedItems", _selectedItems);
		// The callback is created with this component as its receiver, so the component re-renders
		// after the assignment and the toolbar's Enabled states follow the new selection.
		builder.AddComponentParameter(54, "SelectedItemsChanged", EventCallback.Factory.Create<RuntimeTemperatureControllerDto[]>(this, value => { _selectedItems = value; }));
		builder.AddAttribute(55, "TableRowTemplate", (RenderFragment<RuntimeTemperatureControllerDto>)RenderRow);
		// The header columns must match the order of the cells in RenderRow: Name, Temperature,
		// Setpoint, Has Errors.
		builder.AddAttribute(79, "TableHeadTemplate", (RenderFragment)(head =>
		{
			head.AddMarkupContent(80, "<th>\n\t\t\t\tName\n\t\t\t</th>\n\t\t\t");
			head.AddMarkupContent(81, "<th>\n\t\t\t\tTemperature\n\t\t\t</th>\n\t\t\t");
			head.AddMarkupContent(82, "<th>\n\t\t\t\tSetpoint\n\t\t\t</th>\n\t\t\t");
			head.AddMarkupContent(83, "<th>\n\t\t\t\tHas Errors\n\t\t\t</th>");
		}));
		builder.CloseComponent();
	}

	/// <summary>
	/// Builds one table row per dto, with each cell labelled for the responsive layout. The Name
	/// cell links to the controller's own page.
	/// </summary>
	private RenderFragment RenderRow(RuntimeTemperatureControllerDto dto) => row =>
	{
		row.OpenComponent<ElGridCell>(56);
		row.AddComponentParameter(57, "ResponsiveLabel", "Name");
		row.AddAttribute(58, "ChildContent", (RenderFragment)(cell =>
		{
			cell.OpenComponent<ElLinkButton>(59);
			cell.AddComponentParameter(60, "Color", ThemeColor.Link);
			cell.AddComponentParameter(61, "NavigationPath", ElNavigationTargets.GetTemperatureControllerPageNavigationPath(dto.Id));
			cell.AddAttribute(62, "ChildContent", (RenderFragment)(link => link.AddContent(63, dto.TemperatureController.Name)));
			cell.CloseComponent();
		}));
		row.CloseComponent();
		row.AddMarkupContent(64, "\n\t\t\t");

		row.OpenComponent<ElGridCell>(65);
		row.AddComponentParameter(66, "ResponsiveLabel", "Temp.");
		// A missing LastTemperature gives an empty cell; otherwise CurrentTemperature is formatted
		// with ToTemperatureString.
		row.AddAttribute(67, "ChildContent", (RenderFragment)(cell => cell.AddContent(68, dto.LastTemperature == null ? null : (dto.LastTemperature.CurrentTemperature).ToTemperatureString())));
		row.CloseComponent();
		row.AddMarkupContent(69, "\n\t\t\t");

		row.OpenComponent<ElGridCell>(70);
		row.AddComponentParameter(71, "ResponsiveLabel", "Setpoint");
		row.AddAttribute(72, "ChildContent", (RenderFragment)(cell => cell.AddContent(73, dto.SetPoint == null ? null : (dto.SetPoint.Temperature).ToTemperatureString())));
		row.CloseComponent();
		row.AddMarkupContent(74, "\n\t\t\t");

		row.OpenComponent<ElGridCell>(75);
		// The non-breaking space keeps the label on one line.
		row.AddComponentParameter(76, "ResponsiveLabel", "Has\u00A0Errors");
		// Shows "Yes" whenever ErrorReason is non-null, even if it is empty, and otherwise shows
		// nothing.
		row.AddAttribute(77, "ChildContent", (RenderFragment)(cell => cell.AddContent(78, dto.ErrorReason != null ? "Yes" : "")));
		row.CloseComponent();
	};

	private void RenderDialogs(RenderTreeBuilder builder)
	{
		builder.OpenComponent<CreateOrUpdateTemperatureControllerDialog>(85);
		builder.AddComponentReferenceCapture(86, value => _createDialog = (CreateOrUpdateTemperatureControllerDialog)value);
		builder.CloseComponent();
		builder.AddMarkupContent(87, "\n\n\t");

		builder.OpenComponent<SetTemperatureControllerTemperatureDialog>(88);
		builder.AddComponentReferenceCapture(89, value => _setTemperatureDialog = (SetTemperatureControllerTemperatureDialog)value);
		builder.CloseComponent();
		builder.AddMarkupContent(90, "\n\n\t");

		builder.OpenComponent<ElDeleteDialog<RuntimeTemperatureControllerDto>>(91);
		// Supplies the names the delete dialog shows for the items passed to ShowAsync.
		builder.AddComponentParameter(92, "ItemNameSelector", (Func<RuntimeTemperatureControllerDto, string>)(dto => dto.TemperatureController.Name));
		builder.AddComponentParameter(93, "ItemTypeName", "Temperature Controller");
		builder.AddComponentReferenceCapture(94, value => _deleteDialog = (ElDeleteDialog<RuntimeTemperatureControllerDto>)value);
		builder.CloseComponent();
	}

	protected override void OnInitialized()
	{
		base.OnInitialized();
		// The search and the page may each be null. A null page sends index 0 and size 0; for
		// example, term "oven" on page index 2 of size 25 becomes SearchString "oven", CurrentPage
		// 2, PageSize 25.
		DataProvider.QueryFactory = (search, page) => new ListTemperatureControllers { SearchString = search?.Term, CurrentPage = page?.Index ?? 0, PageSize = page?.Size ?? 0 };
	}

	public void Dispose()
	{
	}

	private async Task OnDeleteClickAsync()
	{
		// After the await, _selectedItems is read again to build the id list, so the ids sent are
		// those selected when the dialog returns.
		var response = await _deleteDialog.ShowAsync(_selectedItems).ConfigureAwait(false);
		if (response.Successful)
		{
			// The second argument is the operation description passed along with the command to
			// the error-handled connection.
			await ServerConnection.ExecuteAsync(new DeleteTemperatureControllerCommand { TemperatureControllerIds = _selectedItems.Select(i => i.Id).ToArray() }, "Delete temperature control script(s)").ConfigureAwait(false);
		}
	}

	private async Task OnNewClickAsync()
	{
		// Opens the shared create/update dialog in its empty "new" mode.
		await _createDialog.OpenNewAsync().ConfigureAwait(false);
	}

	private async Task OnEditClickAsync()
	{
		// First() takes the only selected item, because Edit is enabled only when exactly one is
		// selected.
		await _createDialog.OpenAsync(_selectedItems.First()).ConfigureAwait(false);
	}

	/// <summary>
	/// Its QueryFactory must be set before the grid requests data, which OnInitialized does before
	/// the first render.
	/// </summary>
	[Inject]
	private ElGridSubscriptionDataProvider<RuntimeTemperatureControllerDto> DataProvider { get; set; } = default!;

	[Inject]
	private IErrorHandledServerConnection ServerConnection { get; set; } = default!;
}
