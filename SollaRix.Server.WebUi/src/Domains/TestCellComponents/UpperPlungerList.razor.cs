/*
 * Renders the upper plunger page: a title, a toolbar with Add, Edit and Delete, a searchable
 * multi-select grid fed by an injected subscription data provider, and the create-or-update and
 * delete dialogs. The grid's selection is mirrored into _selectedItems, which decides which
 * toolbar buttons are enabled and what Edit and Delete act on. OnInitialized installs the factory
 * the provider uses to turn search and paging into list queries. Add and Edit open the dialog
 * captured during render, Edit after loading the component image; Delete asks for confirmation and
 * then sends one delete command covering every chosen item.
 */
namespace SollaRix.Server.WebUi.Domains.TestCellComponents;

using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.TestCellComponents.Dialogs;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Controls.Grids;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using SollaRix.Server.WebUi.Shared.DynamicFields;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Layout;
using SollaRix.Server.WebUi.Shared.Modals;

[Route("/upperplungers")]
public partial class UpperPlungerList : ComponentBase
{
	[Inject] private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; } = default!;
	[Inject] private ElGridSubscriptionDataProvider<UpperPlungerDto> DataProvider { get; set; } = default!;

	private ElDeleteDialog<UpperPlungerDto> _deleteDialog = default!;
	/// <summary>
	/// Starts empty so the Edit and Delete buttons render disabled until the grid reports a
	/// selection through SelectedItemsChanged.
	/// </summary>
	private UpperPlungerDto[] _selectedItems = Array.Empty<UpperPlungerDto>();
	private CreateOrUpdateUpperPlungerDialog _createOrUpdateDialog = default!;

	private bool IsSingleItemSelected
	{
		get { return _selectedItems.Length == 1; }
	}

	private UpperPlungerDto SelectedItem
	{
		// Single throws unless exactly one item is selected, so callers go through
		// IsSingleItemSelected first; the Edit button is only enabled in that case.
		get { return _selectedItems.Single(); }
	}

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<ElPageTitle>(0);
		builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Upper Plungers")));
		builder.CloseComponent();
		builder.AddMarkupContent(3, "\n\n");

		builder.OpenComponent<MicrosoftLikeToolbar>(4);
		builder.AddComponentParameter(5, "ShowBackButton", true);
		builder.AddAttribute(6, "ChildContent", (RenderFragment)(toolbar =>
		{
			toolbar.OpenComponent<ElSeparator>(7);
			toolbar.CloseComponent();
			toolbar.AddMarkupContent(8, "\n\t");

			toolbar.OpenComponent<ElButton>(9);
			toolbar.AddComponentParameter(10, "Text", "Add");
			toolbar.AddComponentParameter(11, "Icon", FontAwesomeIcon.SquarePlus);
			toolbar.AddComponentParameter(12, "OnClick",
				EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OnAddAsync)));
			toolbar.CloseComponent();
			toolbar.AddMarkupContent(13, "\n\t");

			toolbar.OpenComponent<ElButton>(14);
			toolbar.AddComponentParameter(15, "Text", "Edit");
			toolbar.AddComponentParameter(16, "Icon", FontAwesomeIcon.PenToSquare);
			toolbar.AddComponentParameter(17, "Enabled", IsSingleItemSelected);
			toolbar.AddComponentParameter(18, "OnClick",
				EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => OnEditAsync(SelectedItem))));
			toolbar.CloseComponent();
			toolbar.AddMarkupContent(19, "\n\t");

			toolbar.OpenComponent<ElButton>(20);
			toolbar.AddComponentParameter(21, "Text", "Delete");
			toolbar.AddComponentParameter(22, "Icon", FontAwesomeIcon.TrashCan);
			// Delete accepts any number of selected items, unlike Edit, which needs exactly one.
			toolbar.AddComponentParameter(23, "Enabled", _selectedItems.Length != 0);
			toolbar.AddComponentParameter(24, "OnClick",
				EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => OnDeleteAsync(_selectedItems))));
			toolbar.CloseComponent();
		}));
		builder.CloseComponent();
		builder.AddMarkupContent(25, "\n\n");

		builder.OpenElement(26, "div");
		builder.AddAttribute(27, "class", "p-2 bg-white border rounded d-flex flex-column gap-2");

		builder.OpenComponent<ElGrid<UpperPlungerDto>>(28);
		builder.AddComponentParameter(29, "StateStorageKey", "upper-plungers");
		// Rows are keyed by Id, which lets the grid keep selection and expansion tied to the same
		// plunger across data refreshes.
		builder.AddComponentParameter(30, "ItemKeySelector", new Func<UpperPlungerDto, Guid>(dto => dto.Id));
		builder.AddComponentParameter(31, "DataProvider", (IElGridDataProvider<UpperPlungerDto>)DataProvider);
		// A row offers expansion only when there is something to show: a non-empty description, a
		// material or an image id.
		builder.AddComponentParameter(32, "ShowExpandSelector", new Func<UpperPlungerDto, bool>(dto =>
			!dto.Description.IsNullOrEmpty() || dto.Material != null || dto.ComponentImageId.HasValue));
		// The expanded row spans the four columns declared in TableHeadTemplate.
		builder.AddComponentParameter(33, "ExpandedColSpan", (short)4);
		builder.AddComponentParameter(34, "OnDeleteKey",
			EventCallback.Factory.Create<UpperPlungerDto[]>(this, new Func<UpperPlungerDto[], Task>(dtos => OnDeleteAsync(dtos))));
		builder.AddComponentParameter(35, "OnRowDoubleClick",
			EventCallback.Factory.Create<UpperPlungerDto>(this, new Func<UpperPlungerDto, Task>(dto => OnEditAsync(dto))));
		builder.AddComponentParameter(36, "Settings", new ElGridSettings
		{
			EnableMultiSelect = true,
			EnableSearch = true,
			InitialPageSize = 15,
			MinRowHeight = "40px",
		});
		builder.AddComponentParameter(37, "SelectedItems", _selectedItems);
		builder.AddComponentParameter(38, "SelectedItemsChanged",
			EventCallback.Factory.Create<UpperPlungerDto[]>(this, new Action<UpperPlungerDto[]>(value => { _selectedItems = value; })));

		builder.AddAttribute(39, "TableHeadTemplate", (RenderFragment)(head =>
		{
			head.AddMarkupContent(40, "<th class=\"testcell-components__image-col\"></th>\n\t\t\t");
			head.AddMarkupContent(41, "<th>Name</th>\n\t\t\t");
			head.AddMarkupContent(42, "<th>Part Number</th>\n\t\t\t");
			head.AddMarkupContent(43, "<th>Description</th>");
		}));

		builder.AddAttribute(44, "TableRowTemplate", (RenderFragment<UpperPlungerDto>)(dto => row =>
		{
			row.OpenComponent<ElGridCell>(45);
			row.AddComponentParameter(46, "CssClass", "testcell-components__image-col");
			row.AddAttribute(47, "ChildContent", (RenderFragment)(cell =>
			{
				cell.OpenComponent<DynamicFieldImage>(48);
				cell.AddComponentParameter(49, "ImageId", dto.ComponentImageId);
				cell.AddComponentParameter(50, "ImageCss", "testcell-components__list-image");
				cell.CloseComponent();
			}));
			row.CloseComponent();
			row.AddMarkupContent(51, "\n\t\t\t");

			row.OpenComponent<ElGridCell>(52);
			row.AddComponentParameter(53, "ResponsiveLabel", "Name");
			row.AddAttribute(54, "ChildContent", (RenderFragment)(cell => cell.AddContent(55, dto.Name)));
			row.CloseComponent();
			row.AddMarkupContent(56, "\n\t\t\t");

			row.OpenComponent<ElGridCell>(57);
			row.AddComponentParameter(58, "ResponsiveLabel", "Part Number");
			row.AddAttribute(59, "ChildContent", (RenderFragment)(cell => cell.AddContent(60, dto.PartNumber)));
			row.CloseComponent();
			row.AddMarkupContent(61, "\n\t\t\t");

			row.OpenComponent<ElGridCell>(62);
			row.AddComponentParameter(63, "CssClass", "el-grid__column--nowrap w-40");
			row.AddComponentParameter(64, "ResponsiveLabel", "Description");
			row.AddAttribute(65, "ChildContent", (RenderFragment)(cell => cell.AddContent(66, dto.Description)));
			row.CloseComponent();
		}));

		builder.AddAttribute(67, "ExpandedRowContent", (RenderFragment<UpperPlungerDto>)(dto => expanded =>
		{
			expanded.OpenComponent<DetailsRow>(68);
			expanded.AddAttribute(69, "ChildContent", (RenderFragment)(details =>
			{
				details.OpenComponent<DynamicFieldImage>(70);
				details.AddComponentParameter(71, "ImageId", dto.ComponentImageId);
				details.AddComponentParameter(72, "ImageCss", "testcell-components__expanded-image p-3");
				details.CloseComponent();

				// The Material box appears only when a material with a name exists, while the
				// image component receives the id even when it is null.
				if (dto.Material?.Name != null)
				{
					details.OpenComponent<DetailsBox>(73);
					details.AddComponentParameter(74, "Title", "Material");
					details.AddAttribute(75, "ChildContent", (RenderFragment)(box => box.AddContent(76, dto.Material?.Name)));
					details.CloseComponent();
				}

				if (!string.IsNullOrEmpty(dto.Description))
				{
					details.OpenComponent<DetailsBox>(77);
					details.AddComponentParameter(78, "Title", "Description");
					details.AddAttribute(79, "ChildContent", (RenderFragment)(box =>
					{
						box.OpenElement(80, "div");
						box.AddAttribute(81, "class", "pre-wrap text-break");
						box.AddContent(82, dto.Description);
						box.CloseElement();
					}));
					details.CloseComponent();
				}
			}));
			expanded.CloseComponent();
		}));
		builder.CloseComponent();
		builder.AddMarkupContent(83, "\n\n\t");

		builder.OpenComponent<CreateOrUpdateUpperPlungerDialog>(84);
		// The dialog gets the first selected item, or null when nothing is selected.
		builder.AddComponentParameter(85, "UpperPlungerDto", _selectedItems.FirstOrDefault());
		builder.AddComponentReferenceCapture(86, value => _createOrUpdateDialog = (CreateOrUpdateUpperPlungerDialog)value);
		builder.CloseComponent();
		builder.AddMarkupContent(87, "\n\n\t");

		builder.OpenComponent<ElDeleteDialog<UpperPlungerDto>>(88);
		builder.AddComponentParameter(89, "ItemNameSelector", new Func<UpperPlungerDto, string>(dto => dto.Name));
		builder.AddComponentParameter(90, "ItemTypeName", "Upper Plunger");
		builder.AddComponentReferenceCapture(91, value => _deleteDialog = (ElDeleteDialog<UpperPlungerDto>)value);
		builder.CloseComponent();

		builder.CloseElement();
	}

	protected override void OnInitialized()
	{
		base.OnInitialized();
		// With no search the term is null; with no page info both CurrentPage and PageSize fall
		// back to 0.
		DataProvider.QueryFactory = (elGridSearch, elGridPage) => new ListUpperPlungersQuery
		{
			SearchString = elGridSearch?.Term,
			CurrentPage = elGridPage?.Index ?? 0,
			PageSize = elGridPage?.Size ?? 0,
		};
	}

	private async Task OnAddAsync()
	{
		// A fresh command with no UpperPlungerId is what marks the dialog as an add rather than an
		// edit.
		await _createOrUpdateDialog.ShowAsync(new CreateOrUpdateUpperPlungerCommand()).ConfigureAwait(false);
	}

	private async Task OnEditAsync(UpperPlungerDto dto)
	{
		// When the plunger has no image, the query is sent with Guid.Empty, and a missing Value
		// leaves ImageBase64 null in the command.
		var imageQuery =
			await ErrorHandledServerConnection
				.QueryAsync(new GetComponentImageQuery{ComponentImageId = dto.ComponentImageId ?? Guid.Empty})
				.ConfigureAwait(false);
		// The command is filled from the row's DTO so the dialog opens pre-populated with the
		// current values and the existing image.
		await _createOrUpdateDialog
			.ShowAsync(new CreateOrUpdateUpperPlungerCommand
			{
				UpperPlungerId = dto.Id,
				MaterialId = dto.Material?.MaterialId,
				PartNumber = dto.PartNumber,
				Name = dto.Name,
				Description = dto.Description,
				ImageBase64 = imageQuery.Value?.ImageBase64,
			})
			.ConfigureAwait(false);
	}

	/// <summary>
	/// Called both from the toolbar with the current selection and from the grid's delete key with
	/// the rows it passes.
	/// </summary>
	private async Task OnDeleteAsync(UpperPlungerDto[] dtos)
	{
		// Only a Successful result from the delete dialog counts as confirmation; cancelling sends
		// nothing.
		bool confirmed = (await _deleteDialog.ShowAsync(dtos).ConfigureAwait(false)).Successful;

		if (confirmed)
		{
			// All chosen ids go in one command; the text argument describes the action to the
			// error-handling connection.
			await ErrorHandledServerConnection
				.ExecuteAsync(new DeleteUpperPlungerCommand
					{ UpperPlungerIds = dtos.Select(i => i.Id).ToArray() }, "delete upper plungers")
				.ConfigureAwait(false);
		}
	}
}
