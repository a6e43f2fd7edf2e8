/*
 * Lists temperature control scripts in a searchable, multi-select grid fed by a subscription data
 * provider, with a toolbar to open, create, duplicate and delete them. The grid reports its
 * selection through SelectedItemsChanged into _selectedItems, and the toolbar's Enabled flags and
 * the Open link's target are recomputed from that array on each render. OnInitialized installs the
 * provider's QueryFactory, which turns the grid's search and paging state into a list query, and
 * Dispose releases the provider. Delete asks the captured ElDeleteDialog for confirmation before
 * sending a server command; Duplicate sends a command carrying a new id and then opens the copy's
 * editor.
 */
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllerScripts;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllerScripts.Requests;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Documentations;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Controls.Grids;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Modals;
using SollaRix.Server.WebUi.Shared.Navigations;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using SollaRix.Server.WebUi.Backend;

namespace SollaRix.Server.WebUi.Domains.Chambers;

[Route("/temperature-control-scripts")]
public class TemperatureControlScriptList : ComponentBase, IDisposable
{
	/// <summary>
	/// Returns the same literal as the Route attribute, so the two must be changed together or
	/// links built from this method stop matching the page.
	/// </summary>
	public static string BuildNavigationPath() => "/temperature-control-scripts";

	[Inject]
	private ElGridSubscriptionDataProvider<TemperatureControlScriptDto> DataProvider { get; set; } = null!;
	[Inject]
	private IElNavigationService NavigationService { get; set; } = null!;
	[Inject]
	private IErrorHandledServerConnection ServerConnection { get; set; } = null!;

	/// <summary>
	/// Assigned by the reference capture in BuildRenderTree when the dialog renders;
	/// OnDeleteClickAsync reads it when Delete is clicked.
	/// </summary>
	private ElDeleteDialog<TemperatureControlScriptDto>? _deleteDialog;
	/// <summary>
	/// Starts empty, so on first render Open and Duplicate are disabled (length 0, not 1) and
	/// Delete is disabled (Any is false); the grid callback replaces the whole array.
	/// </summary>
	private TemperatureControlScriptDto[] _selectedItems = [];

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		RenderFragment titleContent = static b => b.AddContent(2, "Temperature Control Scripts");

		builder.OpenComponent<ElPageTitle>(0);
		builder.AddAttribute(1, "ChildContent", titleContent);
		builder.CloseComponent();

		RenderFragment toolbarContent = b =>
		{
			b.OpenComponent<ElLinkButton>(8);
			b.AddComponentParameter(9, "Icon", FontAwesomeIcon.FolderOpen);
			b.AddComponentParameter(10, "Text", "Open");
			b.AddComponentParameter(11, "Enabled", _selectedItems.Length == 1);
			// With nothing selected, FirstOrDefault()?.Id passes a null id; the Enabled flag above
			// is false in that case.
			b.AddComponentParameter(12, "NavigationPath", ElNavigationTargets.GetEditTemperatureControlScriptPageNavigationPath(_selectedItems.FirstOrDefault()?.Id));
			b.CloseComponent();

			b.OpenComponent<ElSeparator>(14);
			b.CloseComponent();

			b.OpenComponent<ElLinkButton>(16);
			b.AddComponentParameter(17, "Icon", FontAwesomeIcon.SquarePlus);
			b.AddComponentParameter(18, "Text", "New");
			b.AddComponentParameter(19, "NavigationPath", ElNavigationTargets.GetNewTemperatureControlScriptPageNavigationPath());
			b.CloseComponent();

			b.OpenComponent<HxButton>(21);
			b.AddComponentParameter(22, "Icon", (IconBase)FontAwesomeIcon.Copy);
			b.AddComponentParameter(23, "Enabled", (bool?)(_selectedItems.Length == 1));
			b.AddComponentParameter(24, "Text", "Duplicate");
			b.AddComponentParameter(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDuplicateClickAsync));
			b.CloseComponent();

			b.OpenComponent<ElSeparator>(27);
			b.CloseComponent();

			b.OpenComponent<HxButton>(29);
			b.AddComponentParameter(30, "Icon", (IconBase)FontAwesomeIcon.TrashCan);
			// Needs at least one selected row and none built in: two user scripts enable Delete,
			// but adding one built-in script to that selection disables it.
			b.AddComponentParameter(31, "Enabled", (bool?)(_selectedItems.Any() && _selectedItems.All(static item => !item.IsBuiltin)));
			b.AddComponentParameter(32, "Text", "Delete");
			b.AddComponentParameter(33, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDeleteClickAsync));
			b.CloseComponent();

			b.OpenComponent<ElSeparator>(35);
			b.CloseComponent();

			b.OpenComponent<ElHelpButton>(37);
			b.AddComponentParameter(38, "Documentation", DocumentationPaths.server_Temperature_Control_Control_Temperature_from_UI);
			b.CloseComponent();
		};

		builder.OpenComponent<MicrosoftLikeToolbar>(4);
		builder.AddComponentParameter(5, "CssToolbar", "sticky-top");
		builder.AddComponentParameter(6, "ShowBackButton", true);
		builder.AddAttribute(7, "ChildContent", toolbarContent);
		builder.CloseComponent();

		RenderFragment<TemperatureControlScriptDto> tableRowTemplate = static i => b =>
		{
			RenderFragment nameContent = b2 =>
			{
				b2.OpenComponent<ElLinkButton>(53);
				b2.AddComponentParameter(54, "Text", i.Name);
				b2.AddComponentParameter(55, "Color", ThemeColor.Link);
				b2.AddComponentParameter(56, "NavigationPath", ElNavigationTargets.GetEditTemperatureControlScriptPageNavigationPath(i.Id));
				b2.CloseComponent();
			};
			// Shows the specified minimum when set, else the script's MinTemperature; for example,
			// a null MinSpecifiedTemperature with MinTemperature -40 renders -40 through
			// ToTemperatureString.
			RenderFragment minContent = b2 => b2.AddContent(61, (i.Settings.MinSpecifiedTemperature ?? i.Settings.MinTemperature).ToTemperatureString());
			RenderFragment maxContent = b2 => b2.AddContent(66, (i.Settings.MaxSpecifiedTemperature ?? i.Settings.MaxTemperature).ToTemperatureString());

			b.OpenComponent<ElGridCell>(50);
			b.AddComponentParameter(51, "ResponsiveLabel", "Name");
			b.AddAttribute(52, "ChildContent", nameContent);
			b.CloseComponent();

			b.OpenComponent<ElGridCell>(58);
			b.AddComponentParameter(59, "ResponsiveLabel", "Min");
			b.AddAttribute(60, "ChildContent", minContent);
			b.CloseComponent();

			b.OpenComponent<ElGridCell>(63);
			b.AddComponentParameter(64, "ResponsiveLabel", "Max");
			b.AddAttribute(65, "ChildContent", maxContent);
			b.CloseComponent();
		};

		RenderFragment tableHeadTemplate = static b =>
		{
			b.AddMarkupContent(68, "<th>Name</th>");
			b.AddMarkupContent(69, "<th>Min</th>");
			b.AddMarkupContent(70, "<th>Max</th>");
		};

		Func<TemperatureControlScriptDto, Guid> itemKeySelector = static i => i.Id;
		Func<TemperatureControlScriptDto, string> itemNameSelector = static dto => dto.Name;

		builder.OpenElement(40, "div");
		builder.AddAttribute(41, "class", "p-2 bg-white border rounded d-flex flex-column gap-2");

		builder.OpenComponent<ElGrid<TemperatureControlScriptDto>>(42);
		builder.AddComponentParameter(43, "DataProvider", DataProvider);
		builder.AddComponentParameter(44, "Settings", new ElGridSettings { EnableMultiSelect = true, EnableSearch = true });
		builder.AddComponentParameter(45, "StateStorageKey", "temperature-control-scripts");
		builder.AddComponentParameter(46, "ItemKeySelector", itemKeySelector);
		builder.AddComponentParameter(47, "SelectedItems", _selectedItems);
		// Created with this as receiver, so after the grid reports a new selection the page
		// re-renders and the toolbar state follows the new array.
		builder.AddComponentParameter(48, "SelectedItemsChanged", EventCallback.Factory.Create<TemperatureControlScriptDto[]>(this, (TemperatureControlScriptDto[] value) => _selectedItems = value));
		builder.AddAttribute(49, "TableRowTemplate", tableRowTemplate);
		builder.AddAttribute(67, "TableHeadTemplate", tableHeadTemplate);
		builder.CloseComponent();

		builder.OpenComponent<ElDeleteDialog<TemperatureControlScriptDto>>(72);
		builder.AddComponentParameter(73, "ItemNameSelector", itemNameSelector);
		builder.AddComponentParameter(74, "ItemTypeName", "Temperature Controller Script");
		builder.AddComponentReferenceCapture(75, value => _deleteDialog = (ElDeleteDialog<TemperatureControlScriptDto>)value);
		builder.CloseComponent();

		builder.CloseElement();
	}

	protected override void OnInitialized()
	{
		base.OnInitialized();

		// A null search sends a null SearchString, and a null page sends CurrentPage 0 and
		// PageSize 0. The lambda is static and captures no component state.
		DataProvider.QueryFactory = static (ElGridSearch? search, ElGridPage? page) => new ListTemperatureControllerScripts
		{
			SearchString = search?.Term,
			CurrentPage = page?.Index ?? 0,
			PageSize = page?.Size ?? 0,
		};
	}

	public void Dispose()
	{
		DataProvider.Dispose();
	}

	private async Task OnDeleteClickAsync()
	{
		// Keeps the selection as it was when Delete was clicked, so the ids sent are the ones
		// shown in the dialog even if the grid replaces _selectedItems while it is open.
		TemperatureControlScriptDto[] items = _selectedItems;
		// Only a Successful value of exactly true sends the command; false or null deletes
		// nothing.
		if ((await _deleteDialog.ShowAsync(items).ConfigureAwait(false)).Successful == true)
		{
			// All confirmed ids go in a single command.
			await ServerConnection.ExecuteAsync(new DeleteChamberControlScriptCommand
			{
				ChamberControlScriptIds = [.. items.Select(static i => i.Id)]
			},
				"delete temperature controller scripts").ConfigureAwait(false);
		}
	}
	private async Task OnDuplicateClickAsync()
	{
		// The copy's id is chosen before the command is sent, so the success branch can open the
		// copy's editor without reading the id back.
		Guid duplicateId = Guid.NewGuid();
		// First is only reached through the Duplicate button, which is enabled for exactly one
		// selected row.
		TemperatureControlScriptDto item = _selectedItems.First();

		// Navigation happens only when ExecuteAsync yields true; any other result leaves the user
		// on the list.
		if (await ServerConnection.ExecuteAsync(new DuplicateTemperatureControllerScriptCommand
		{
			TemperatureControllerScriptId = item.Id,
			DuplicateTemperatureControllerScriptId = duplicateId
		}, "duplicate temperature controller script").ConfigureAwait(false) == true)
		{
			await NavigationService.NavigateToEditTemperatureControlScriptPageAsync(duplicateId).ConfigureAwait(false);
		}
	}
}
