/*
 * A routed Blazor page that lists electrolytes in a paged, searchable, multi-select grid and lets
 * the user add, edit and delete them. The grid loads rows through an injected subscription data
 * provider, whose query factory is set in OnInitialized and turns the grid's search term and page
 * into a ListElectrolytesQuery. The grid reports selection changes into _selectedItems, which
 * decides which toolbar buttons are enabled and which items Edit and Delete act on. Add and Edit
 * open one create/update dialog captured by reference during rendering. Delete first shows a
 * confirmation dialog and sends a DeleteElectrolyteCommand only when that dialog returns a
 * successful result.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.Controls.Grids;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Modals;
using SollaRix.Server.WebUi.Domains.TestCellComponents.Dialogs;
using SollaRix.Server.WebUi.Shared.DynamicFields;
using SollaRix.Server.WebUi.Shared.Layout;

namespace SollaRix.Server.WebUi.Domains.TestCellComponents;

[Route("/electrolytes")]
public class ElectrolyteList : ComponentBase
{
    /// <summary>
    /// The current grid selection. It is replaced as a whole each time the grid raises
    /// SelectedItemsChanged. Because it starts empty, Edit and Delete are disabled on the first
    /// render.
    /// </summary>
    private ElectrolyteDto[] _selectedItems = Array.Empty<ElectrolyteDto>();

    [Inject]
    private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; } = null!;

    /// <summary>
    /// This field and the next are set by the reference captures at the end of BuildRenderTree, so
    /// they stay null until the first render has run. The handlers dereference them with the
    /// null-forgiving operator.
    /// </summary>
    private ElDeleteDialog<ElectrolyteDto>? _deleteDialog;
    private CreateOrUpdateElectrolyteDialog? _createOrUpdateDialog;

    [Inject]
    private ElGridSubscriptionDataProvider<ElectrolyteDto> DataProvider { get; set; } = null!;

    /// <summary>
    /// True only when exactly one item is selected. Edit is enabled from this, so when Edit is
    /// clicked, SelectedItem's Single call sees one item rather than none or several.
    /// </summary>
    private bool IsSingleItemSelected
    {
        get { return _selectedItems is not null && _selectedItems.Length == 1; }
    }

    /// <summary>
    /// Single throws unless the selection holds exactly one item, so read this only when
    /// IsSingleItemSelected is true.
    /// </summary>
    private ElectrolyteDto SelectedItem
    {
        get { return _selectedItems.Single(); }
    }

    /// <summary>
    /// A hand-written render tree. Every frame has a fixed sequence number that Blazor uses to
    /// match frames between renders. Any frame added later needs its own unique constant that keeps
    /// the numbers in order.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ElPageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(2, "Electrolytes");
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");

        builder.OpenComponent<MicrosoftLikeToolbar>(4);
        builder.AddComponentParameter(5, "ShowBackButton", true);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(toolbarBuilder =>
        {
            toolbarBuilder.OpenComponent<ElSeparator>(7);
            toolbarBuilder.CloseComponent();
            toolbarBuilder.AddMarkupContent(8, "\n\t");

            toolbarBuilder.OpenComponent<ElButton>(9);
            toolbarBuilder.AddComponentParameter(10, "Text", "Add");
            toolbarBuilder.AddComponentParameter(11, "Icon", FontAwesomeIcon.SquarePlus);
            toolbarBuilder.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddAsync));
            toolbarBuilder.CloseComponent();
            toolbarBuilder.AddMarkupContent(13, "\n\t");

            toolbarBuilder.OpenComponent<ElButton>(14);
            toolbarBuilder.AddComponentParameter(15, "Text", "Edit");
            toolbarBuilder.AddComponentParameter(16, "Icon", FontAwesomeIcon.PenToSquare);
            toolbarBuilder.AddComponentParameter(17, "Enabled", IsSingleItemSelected);
            // The lambda reads SelectedItem when the button is clicked, not when the page renders,
            // so it acts on the selection as it stands at that moment.
            toolbarBuilder.AddComponentParameter(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnEditAsync(SelectedItem)));
            toolbarBuilder.CloseComponent();
            toolbarBuilder.AddMarkupContent(19, "\n\t");

            toolbarBuilder.OpenComponent<ElButton>(20);
            toolbarBuilder.AddComponentParameter(21, "Text", "Delete");
            toolbarBuilder.AddComponentParameter(22, "Icon", FontAwesomeIcon.TrashCan);
            toolbarBuilder.AddComponentParameter(23, "Enabled", _selectedItems.Length != 0);
            // Enabled for one or more selected items. The lambda passes whatever array
            // _selectedItems holds at click time.
            toolbarBuilder.AddComponentParameter(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDeleteAsync(_selectedItems)));
            toolbarBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(25, "\n\n");

        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "p-2 bg-white border rounded d-flex flex-column gap-2");

        builder.OpenComponent<ElGrid<ElectrolyteDto>>(28);
        builder.AddComponentParameter(29, "StateStorageKey", "electrolytes");
        // Rows are keyed by their Guid Id, not by object identity.
        builder.AddComponentParameter(30, "ItemKeySelector", new Func<ElectrolyteDto, Guid>(dto => dto.Id));
        builder.AddComponentParameter(31, "DataProvider", (IElGridDataProvider<ElectrolyteDto>)DataProvider);
        // The expand toggle appears only when the expanded row has something to show, either a
        // non-empty description or an image id.
        builder.AddComponentParameter(32, "ShowExpandSelector", new Func<ElectrolyteDto, bool>(dto => !dto.Description.IsNullOrEmpty() || dto.ComponentImageId.HasValue));
        // The expanded content spans 4 columns, one for each header cell: image, name, part number
        // and description.
        builder.AddComponentParameter(33, "ExpandedColSpan", (short)4);
        // Pressing Delete in the grid passes the grid's selected rows into the same
        // confirmation-and-delete flow as the toolbar button.
        builder.AddComponentParameter(34, "OnDeleteKey", EventCallback.Factory.Create<ElectrolyteDto[]>(this, dtos => OnDeleteAsync(dtos)));
        builder.AddComponentParameter(35, "OnRowDoubleClick", EventCallback.Factory.Create<ElectrolyteDto>(this, dto => OnEditAsync(dto)));
        builder.AddComponentParameter(36, "Settings", new ElGridSettings()
        {
            EnableMultiSelect = true,
            EnableSearch = true,
            InitialPageSize = 15,
            MinRowHeight = "40px"
        });
        builder.AddComponentParameter(37, "SelectedItems", _selectedItems);
        // The grid pushes its new selection here. Because the callback is created with this
        // component as receiver, the page re-renders afterwards, which refreshes the Enabled flags
        // of Edit and Delete.
        builder.AddComponentParameter(38, "SelectedItemsChanged", EventCallback.Factory.Create<ElectrolyteDto[]>(this, value => { _selectedItems = value; }));

        builder.AddAttribute(39, "TableHeadTemplate", (RenderFragment)(headBuilder =>
        {
            headBuilder.AddMarkupContent(40, "<th class=\"testcell-components__image-col\"></th>\n\t\t\t");
            headBuilder.AddMarkupContent(41, "<th>Name</th>\n\t\t\t");
            headBuilder.AddMarkupContent(42, "<th>Part Number</th>\n\t\t\t");
            headBuilder.AddMarkupContent(43, "<th>Description</th>");
        }));

        // Renders one table row per DTO. The four cells must stay in the same order as the header
        // template, or values will sit under the wrong column titles.
        builder.AddAttribute(44, "TableRowTemplate", (RenderFragment<ElectrolyteDto>)(dto => rowBuilder =>
        {
            rowBuilder.OpenComponent<ElGridCell>(45);
            rowBuilder.AddComponentParameter(46, "CssClass", "testcell-components__image-col");
            rowBuilder.AddAttribute(47, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                cellBuilder.OpenComponent<DynamicFieldImage>(48);
                cellBuilder.AddComponentParameter(49, "ImageId", dto.ComponentImageId);
                cellBuilder.AddComponentParameter(50, "ImageCss", "testcell-components__list-image");
                cellBuilder.CloseComponent();
            }));
            rowBuilder.CloseComponent();
            rowBuilder.AddMarkupContent(51, "\n\t\t\t");

            rowBuilder.OpenComponent<ElGridCell>(52);
            rowBuilder.AddComponentParameter(53, "ResponsiveLabel", "Name");
            rowBuilder.AddAttribute(54, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                cellBuilder.AddContent(55, dto.Name);
            }));
            rowBuilder.CloseComponent();
            rowBuilder.AddMarkupContent(56, "\n\t\t\t");

            rowBuilder.OpenComponent<ElGridCell>(57);
            rowBuilder.AddComponentParameter(58, "ResponsiveLabel", "Part Number");
            rowBuilder.AddAttribute(59, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                cellBuilder.AddContent(60, dto.PartNumber);
            }));
            rowBuilder.CloseComponent();
            rowBuilder.AddMarkupContent(61, "\n\t\t\t");

            rowBuilder.OpenComponent<ElGridCell>(62);
            rowBuilder.AddComponentParameter(63, "CssClass", "el-grid__column--nowrap w-40");
            rowBuilder.AddComponentParameter(64, "ResponsiveLabel", "Description");
            rowBuilder.AddAttribute(65, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                cellBuilder.AddContent(66, dto.Description);
            }));
            rowBuilder.CloseComponent();
        }));

        builder.AddAttribute(67, "ExpandedRowContent", (RenderFragment<ElectrolyteDto>)(dto => expandedBuilder =>
        {
            // The expanded row always renders the image component with the row's image id, which
            // may be null.
            expandedBuilder.OpenComponent<DetailsRow>(68);
            expandedBuilder.AddAttribute(69, "ChildContent", (RenderFragment)(detailsBuilder =>
            {
                detailsBuilder.OpenComponent<DynamicFieldImage>(70);
                detailsBuilder.AddComponentParameter(71, "ImageId", dto.ComponentImageId);
                detailsBuilder.AddComponentParameter(72, "ImageCss", "testcell-components__expanded-image p-3");
                detailsBuilder.CloseComponent();

                // The description box is added only for a non-empty description, so a row that
                // expands only because it has an image id shows just the image.
                if (!string.IsNullOrEmpty(dto.Description))
                {
                    detailsBuilder.OpenComponent<DetailsBox>(73);
                    detailsBuilder.AddComponentParameter(74, "Title", "Description");
                    detailsBuilder.AddAttribute(75, "ChildContent", (RenderFragment)(boxBuilder =>
                    {
                        boxBuilder.OpenElement(76, "div");
                        boxBuilder.AddAttribute(77, "class", "pre-wrap text-break");
                        boxBuilder.AddContent(78, dto.Description);
                        boxBuilder.CloseElement();
                    }));
                    detailsBuilder.CloseComponent();
                }
            }));
            expandedBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(79, "\n\n\t");

        builder.OpenComponent<CreateOrUpdateElectrolyteDialog>(80);
        // Stores the rendered dialog instance so OnAddAsync and OnEditAsync can call ShowAsync on
        // it.
        builder.AddComponentReferenceCapture(81, value => _createOrUpdateDialog = (CreateOrUpdateElectrolyteDialog)value);
        builder.CloseComponent();
        builder.AddMarkupContent(82, "\n\n\t");

        builder.OpenComponent<ElDeleteDialog<ElectrolyteDto>>(83);
        // The delete dialog names each item by its Name and labels the items as "Electrolyte".
        builder.AddComponentParameter(84, "ItemNameSelector", new Func<ElectrolyteDto, string>(dto => dto.Name));
        builder.AddComponentParameter(85, "ItemTypeName", "Electrolyte");
        builder.AddComponentReferenceCapture(86, value => _deleteDialog = (ElDeleteDialog<ElectrolyteDto>)value);
        builder.CloseComponent();

        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Runs before the first render. It maps the grid's search and page state to a list query.
        // A null search gives a null SearchString, and a null page gives CurrentPage 0 and
        // PageSize 0. For example, page index 2 with size 15 becomes CurrentPage 2 and PageSize
        // 15.
        DataProvider.QueryFactory = (elGridSearch, elGridPage) => new ListElectrolytesQuery()
        {
            SearchString = elGridSearch?.Term,
            CurrentPage = elGridPage?.Index ?? 0,
            PageSize = elGridPage?.Size ?? 0
        };
    }

    private async Task OnAddAsync()
    {
        // A new command with nothing filled in. Unlike the Edit path, it carries no ElectrolyteId.
        await _createOrUpdateDialog!.ShowAsync(new CreateOrUpdateElectrolyteCommand()).ConfigureAwait(false);
    }

    private async Task OnEditAsync(ElectrolyteDto dto)
    {
        // The DTO holds only an image id, so the image data is fetched before the dialog opens. A
        // DTO without an image id sends Guid.Empty in its place.
        var imageBase64Result = await ErrorHandledServerConnection.QueryAsync(new GetComponentImageQuery()
        {
            ComponentImageId = dto.ComponentImageId ?? Guid.Empty
        }).ConfigureAwait(false);

        // The command is pre-filled from the row and carries its Id. If the image query returned
        // no Value, ImageBase64 stays null.
        await _createOrUpdateDialog!.ShowAsync(new CreateOrUpdateElectrolyteCommand()
        {
            ElectrolyteId = dto.Id,
            PartNumber = dto.PartNumber,
            Name = dto.Name,
            Description = dto.Description,
            ImageBase64 = imageBase64Result.Value?.ImageBase64
        }).ConfigureAwait(false);
    }

    private async Task OnDeleteAsync(ElectrolyteDto[] dtos)
    {
        // Waits for the user's answer. Nothing is deleted unless the result is Successful.
        var result = await _deleteDialog!.ShowAsync(dtos).ConfigureAwait(false);

        if (result.Successful)
        {
            // Sends the ids of all confirmed items in a single command. "delete electrolytes" is
            // passed with the call as its label.
            await ErrorHandledServerConnection.ExecuteAsync(new DeleteElectrolyteCommand()
            {
                ElectrolyteIds = dtos.Select(i => i.Id).ToArray()
            }, "delete electrolytes").ConfigureAwait(false);
        }
    }
}
