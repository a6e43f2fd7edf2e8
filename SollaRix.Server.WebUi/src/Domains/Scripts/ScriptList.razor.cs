/*
 * Renders the "/scripts" page: a toolbar of script commands above a searchable, multi-select grid
 * of test scripts, followed by the dialogs those commands open. The grid reports its selection
 * through a callback that replaces _selectedItems, and each render reads that array to enable
 * toolbar buttons and to fill the delete dialog. The dialogs are rendered once at the end and
 * captured into fields that the click handlers call. OnInitialized gives the injected data
 * provider a factory that turns grid search and paging into a ListScriptsQuery. Create and
 * duplicate open the editor for the script they return, and delete sends a server command and then
 * removes the scripts from local storage.
 */
using SollaRix.Server.Domain.Common.Contract.Scripts.Dtos;
using SollaRix.Server.Domain.Scripts.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.Scripts.Dialogs;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Controls.Grids;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Layout;
using SollaRix.Server.WebUi.Shared.Modals;
using SollaRix.Server.WebUi.Shared.Navigations;
using SollaRix.Server.WebUi.Shared.Scripts;
using SollaRix.Server.WebUi.Shared.Services;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace SollaRix.Server.WebUi.Domains.Scripts;

[Route("/scripts")]
public class ScriptList : ComponentBase
{
	/// <summary>
	/// Every dialog field is set by a reference capture in BuildRenderTree, so it holds a component
	/// only after the first render; the handlers that use them are reached through rendered
	/// buttons.
	/// </summary>
	private ElDeleteDialog<ScriptListItemDto> _deleteDialog = default!;
	private CreateOrUpdateScriptDialog _createOrUpdateDialog = default!;
	private DuplicateScriptDialog _duplicateDialog = default!;
	private ExportScriptDialog _exportDialog = default!;
	private ImportScriptDialog _importDialog = default!;
	/// <summary>
	/// Starts empty, so on the first render every command except New and Import is disabled.
	/// </summary>
	private ScriptListItemDto[] _selectedItems = Array.Empty<ScriptListItemDto>();

	/// <summary>
	/// Gates Open, Edit, Duplicate and Export, which all act on exactly one script.
	/// </summary>
	private bool IsSingleItemSelected => _selectedItems.Length == 1;

	/// <summary>
	/// Single() throws unless exactly one item is selected, so read it only where
	/// IsSingleItemSelected has already enabled the action.
	/// </summary>
	private ScriptListItemDto SelectedItem => _selectedItems.Single();

	/// <summary>
	/// Safe to read during rendering: it is null with no selection and the first item when several
	/// are selected.
	/// </summary>
	private ScriptListItemDto? SelectedItemOrDefault => _selectedItems.FirstOrDefault();

	[Inject]
	private ScriptLocalStorageService ScriptLocalStorageService { get; set; } = null!;

	[Inject]
	private IElNavigationService ElNavigationService { get; set; } = null!;

	[Inject]
	private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; } = null!;

	[Inject]
	private ElGridSubscriptionDataProvider<ScriptListItemDto> DataProvider { get; set; } = null!;

	/// <summary>
	/// Returns the same literal as the Route attribute, so the two must change together.
	/// </summary>
	public static string BuildNavigationPath() => "/scripts";

	/// <summary>
	/// Sequence numbers must stay fixed per call site, because Blazor's diffing matches them across
	/// renders. Gaps between numbers are allowed, but reusing or reordering them changes how
	/// updates are applied.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<ElPageTitle>(0);
		builder.AddAttribute(1, "ChildContent", new RenderFragment(title => title.AddContent(2, "Test Scripts")));
		builder.CloseComponent();

		builder.OpenComponent<MicrosoftLikeToolbar>(4);
		builder.AddComponentParameter(5, "ShowBackButton", true);
		builder.AddAttribute(6, "ChildContent", new RenderFragment(toolbar =>
		{
			toolbar.OpenComponent<ElLinkButton>(7);
			toolbar.AddComponentParameter(8, "Text", "Open");
			toolbar.AddComponentParameter(9, "Icon", FontAwesomeIcon.Scroll);
			toolbar.AddComponentParameter(10, "Enabled", IsSingleItemSelected);
			// The path is computed on every render, even while Open is disabled, so
			// GetEditorNavigationPath receives null when nothing is selected.
			toolbar.AddComponentParameter(11, "NavigationPath", ElNavigationTargets.GetEditorNavigationPath(SelectedItemOrDefault));
			toolbar.AddComponentParameter(12, "Hotkey", "o");
			toolbar.CloseComponent();

			toolbar.OpenComponent<ElSeparator>(14);
			toolbar.CloseComponent();

			toolbar.OpenComponent<ElButton>(16);
			toolbar.AddComponentParameter(17, "Text", "New");
			toolbar.AddComponentParameter(18, "Icon", FontAwesomeIcon.SquarePlus);
			toolbar.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCreateAsync));
			toolbar.AddComponentParameter(20, "Hotkey", "n");
			toolbar.CloseComponent();

			toolbar.OpenComponent<ElButton>(22);
			toolbar.AddComponentParameter(23, "Text", "Edit");
			toolbar.AddComponentParameter(24, "Icon", FontAwesomeIcon.PenToSquare);
			toolbar.AddComponentParameter(25, "Enabled", IsSingleItemSelected);
			toolbar.AddComponentParameter(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
			{
				// Passing the selected Id puts the shared dialog in edit mode, while OnCreateAsync
				// calls it with no arguments to create a script.
				await _createOrUpdateDialog.ShowAsync(SelectedItem.Id, null).ConfigureAwait(false);
			}));
			toolbar.AddComponentParameter(27, "Hotkey", "e");
			toolbar.CloseComponent();

			toolbar.OpenComponent<ElButton>(29);
			toolbar.AddComponentParameter(30, "Text", "Duplicate");
			toolbar.AddComponentParameter(31, "Icon", FontAwesomeIcon.Copy);
			toolbar.AddComponentParameter(32, "Enabled", IsSingleItemSelected);
			// SelectedItem is read inside the lambda, so the selection at click time is duplicated
			// rather than the one at render time.
			toolbar.AddComponentParameter(33, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDuplicateAsync(SelectedItem)));
			toolbar.AddComponentParameter(34, "Hotkey", "d");
			toolbar.CloseComponent();

			toolbar.OpenComponent<ElButton>(36);
			toolbar.AddComponentParameter(37, "Text", "Delete");
			toolbar.AddComponentParameter(38, "Icon", FontAwesomeIcon.TrashCan);
			// Only Delete accepts a multi-selection; one or more items enable it.
			toolbar.AddComponentParameter(39, "Enabled", _selectedItems.Length != 0);
			toolbar.AddComponentParameter(40, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDeleteAsync));
			toolbar.AddComponentParameter(41, "Hotkey", "k");
			toolbar.CloseComponent();

			toolbar.OpenComponent<ElSeparator>(43);
			toolbar.CloseComponent();

			toolbar.OpenComponent<ElButton>(45);
			toolbar.AddComponentParameter(46, "Text", "Import");
			toolbar.AddComponentParameter(47, "Icon", FontAwesomeIcon.FileImport);
			toolbar.AddComponentParameter(48, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
			{
				// Import needs no selection and is always enabled.
				await _importDialog.ShowAsync(null).ConfigureAwait(false);
			}));
			toolbar.AddComponentParameter(49, "Hotkey", "i");
			toolbar.CloseComponent();

			toolbar.OpenComponent<ElButton>(51);
			toolbar.AddComponentParameter(52, "Text", "Export");
			toolbar.AddComponentParameter(53, "Icon", FontAwesomeIcon.FileExport);
			toolbar.AddComponentParameter(54, "Enabled", IsSingleItemSelected);
			toolbar.AddComponentParameter(55, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
			{
				await _exportDialog.ShowAsync(SelectedItem).ConfigureAwait(false);
			}));
			toolbar.AddComponentParameter(56, "Hotkey", "x");
			toolbar.CloseComponent();
		}));
		builder.CloseComponent();

		builder.OpenElement(58, "div");
		builder.AddAttribute(59, "class", "p-2 bg-white border rounded d-flex flex-column gap-2");
		builder.OpenComponent<ElGrid<ScriptListItemDto>>(60);
		builder.AddComponentParameter(61, "StateStorageKey", "scripts");
		// Rows are keyed by script Id.
		builder.AddComponentParameter(62, "ItemKeySelector", new Func<ScriptListItemDto, Guid>(dto => dto.Id));
		builder.AddComponentParameter(63, "DataProvider", DataProvider);
		// The expander appears only for rows whose Description is non-empty, and ExpandedColSpan 3
		// matches the three header cells below.
		builder.AddComponentParameter(64, "ShowExpandSelector", new Func<ScriptListItemDto, bool>(dto => !StringExtensions.IsNullOrEmpty(dto.Description)));
		builder.AddComponentParameter(65, "ExpandedColSpan", (short)3);
		builder.AddComponentParameter(66, "OnRowDoubleClick", EventCallback.Factory.Create<ScriptListItemDto>(this, OnOpenAsync));
		// OnDeleteAsync takes no argument, so the array the grid passes is ignored and the handler
		// deletes _selectedItems instead.
		builder.AddComponentParameter(67, "OnDeleteKey", EventCallback.Factory.Create<ScriptListItemDto[]>(this, OnDeleteAsync));
		builder.AddComponentParameter(68, "OnEnterKey", EventCallback.Factory.Create<ScriptListItemDto>(this, OnOpenAsync));
		builder.AddComponentParameter(69, "Settings", new ElGridSettings
		{
			EnableMultiSelect = true,
			EnableSearch = true,
			InitialPageSize = 15
		});
		// Two-way binding: the grid gets the current array, and the callback replaces the field.
		// Because it is an EventCallback, the page re-renders afterwards and the toolbar's enabled
		// states update.
		builder.AddComponentParameter(70, "SelectedItems", _selectedItems);
		builder.AddComponentParameter(71, "SelectedItemsChanged", EventCallback.Factory.Create<ScriptListItemDto[]>(this, (ScriptListItemDto[] value) =>
		{
			_selectedItems = value;
		}));
		builder.AddAttribute(72, "TableHeadTemplate", new RenderFragment(head =>
		{
			head.AddMarkupContent(73, "<th>Name</th>");
			head.AddMarkupContent(74, "<th>Type</th>");
			head.AddMarkupContent(75, "<th>Description</th>");
		}));
		builder.AddAttribute(76, "TableRowTemplate", new RenderFragment<ScriptListItemDto>(dto => row =>
		{
			row.OpenComponent<ElGridCell>(77);
			row.AddComponentParameter(78, "ResponsiveLabel", "Name");
			row.AddAttribute(79, "ChildContent", new RenderFragment(cell =>
			{
				cell.OpenComponent<ElLinkButton>(80);
				cell.AddComponentParameter(81, "Color", ThemeColor.Link);
				cell.AddComponentParameter(82, "NavigationPath", ElNavigationTargets.GetEditorNavigationPath(dto));
				cell.AddComponentParameter(83, "Text", dto.Name);
				cell.CloseComponent();
			}));
			row.CloseComponent();

			row.OpenComponent<ElGridCell>(85);
			row.AddComponentParameter(86, "ResponsiveLabel", "Type");
			row.AddAttribute(87, "ChildContent", new RenderFragment(cell => cell.AddContent(88, dto.ScriptType)));
			row.CloseComponent();

			row.OpenComponent<ElGridCell>(90);
			// The Description cell does not wrap; the full text is shown in the expanded row.
			row.AddComponentParameter(91, "CssClass", "el-grid__column--nowrap w-40");
			row.AddComponentParameter(92, "ResponsiveLabel", "Description");
			row.AddAttribute(93, "ChildContent", new RenderFragment(cell => cell.AddContent(94, dto.Description)));
			row.CloseComponent();
		}));
		builder.AddAttribute(95, "ExpandedRowContent", new RenderFragment<ScriptListItemDto>(dto => expanded =>
		{
			expanded.OpenComponent<DetailsRow>(96);
			expanded.AddAttribute(97, "ChildContent", new RenderFragment(detailsRow =>
			{
				detailsRow.OpenComponent<DetailsBox>(98);
				detailsRow.AddComponentParameter(99, "Title", "Description");
				detailsRow.AddAttribute(100, "ChildContent", new RenderFragment(detailsBox =>
				{
					detailsBox.OpenElement(101, "div");
					detailsBox.AddAttribute(102, "class", "pre-wrap text-break");
					// pre-wrap keeps the description's own line breaks, and text-break wraps long
					// words.
					detailsBox.AddContent(103, dto.Description);
					detailsBox.CloseElement();
				}));
				detailsRow.CloseComponent();
			}));
			expanded.CloseComponent();
		}));
		builder.CloseComponent();
		builder.CloseElement();

		// The dialogs are rendered unconditionally so that their references exist before any
		// handler runs.
		builder.OpenComponent<CreateOrUpdateScriptDialog>(105);
		builder.AddComponentReferenceCapture(106, component => _createOrUpdateDialog = (CreateOrUpdateScriptDialog)component);
		builder.CloseComponent();

		builder.OpenComponent<DuplicateScriptDialog>(108);
		builder.AddComponentReferenceCapture(109, component => _duplicateDialog = (DuplicateScriptDialog)component);
		builder.CloseComponent();

		builder.OpenComponent<ExportScriptDialog>(111);
		builder.AddComponentReferenceCapture(112, component => _exportDialog = (ExportScriptDialog)component);
		builder.CloseComponent();

		builder.OpenComponent<ImportScriptDialog>(114);
		builder.AddComponentReferenceCapture(115, component => _importDialog = (ImportScriptDialog)component);
		builder.CloseComponent();

		builder.OpenComponent<ElDeleteDialog<ScriptListItemDto>>(117);
		// Receives whatever _selectedItems holds at render time, which is also the set
		// OnDeleteAsync sends to the server.
		builder.AddComponentParameter(118, "ItemsToDelete", _selectedItems);
		builder.AddComponentParameter(119, "ItemNameSelector", new Func<ScriptListItemDto, string>(dto => dto.Name));
		builder.AddComponentParameter(120, "ItemTypeName", "Test Script");
		builder.AddComponentReferenceCapture(121, component => _deleteDialog = (ElDeleteDialog<ScriptListItemDto>)component);
		builder.CloseComponent();
	}

	protected override void OnInitialized()
	{
		base.OnInitialized();

		// Missing search or page info becomes a null term, page 0 and size 0. For example, the
		// term "abc" on page index 2 with size 15 gives SearchString "abc", CurrentPage 2,
		// PageSize 15.
		DataProvider.QueryFactory = (elGridSearch, elGridPage) => new ListScriptsQuery
		{
			SearchString = elGridSearch?.Term,
			CurrentPage = elGridPage?.Index ?? 0,
			PageSize = elGridPage?.Size ?? 0
		};
	}

	private async Task OnOpenAsync(ScriptListItemDto dto)
	{
		await ElNavigationService.NavigateToEditorAsync(dto).ConfigureAwait(false);
	}

	private async Task OnCreateAsync()
	{
		// A null result means the dialog closed without creating anything; otherwise the new
		// script opens in the editor.
		var createdDto = await _createOrUpdateDialog.ShowAsync().ConfigureAwait(false);
		if (createdDto is not null)
		{
			await OnOpenAsync(createdDto).ConfigureAwait(false);
		}
	}

	private async Task OnDeleteAsync()
	{
		// Nothing is sent unless the user confirms in the dialog.
		var dialogResult = await _deleteDialog.ShowAsync().ConfigureAwait(false);
		if (dialogResult.Successful)
		{
			// Ids are taken from _selectedItems after the dialog closes, so all selected scripts
			// are deleted in one command.
			var deleteCommand = new DeleteScriptCommand { ScriptIds = _selectedItems.Select(i => i.Id).ToArray() };
			await ErrorHandledServerConnection.ExecuteAsync(deleteCommand, "delete scripts").ConfigureAwait(false);

			var scriptIds = _selectedItems.Select(s => s.Id).ToArray();
			// Runs only after the server call has been awaited, and removes the same ids from the
			// browser's local storage.
			await ScriptLocalStorageService.DeleteFromLocalStorageAsync(scriptIds).ConfigureAwait(false);
		}
	}

	private async Task OnDuplicateAsync(ScriptListItemDto dto)
	{
		// As with creation, a null result skips navigation; otherwise the copy opens in the
		// editor.
		var duplicatedScript = await _duplicateDialog.ShowAsync(dto.Id).ConfigureAwait(false);
		if (duplicatedScript is not null)
		{
			await OnOpenAsync(duplicatedScript).ConfigureAwait(false);
		}
	}
}
