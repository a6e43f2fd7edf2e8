/*
 * Serves the /electrodes page: a paged, searchable grid of electrodes where several rows can be
 * selected, plus toolbar buttons to add, edit and delete them. The render tree is built by hand.
 * The grid loads its rows through the injected data provider, whose query factory OnInitialized
 * sets up to turn the grid's search and page state into a ListElectrodesQuery. The grid's
 * selection callback writes _selectedItems, and the toolbar reads it to enable its buttons. Edit
 * loads the stored image before opening the shared create/update dialog, and delete asks for
 * confirmation before sending one command for every chosen electrode.
 */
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
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace SollaRix.Server.WebUi.Domains.TestCellComponents;

[Route("/electrodes")]
public class ElectrodeList : ComponentBase
{
    [Inject] private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; } = null!;
    [Inject] private ElGridSubscriptionDataProvider<ElectrodeDto> DataProvider { get; set; } = null!;
    private ElDeleteDialog<ElectrodeDto>? _deleteDialog;
    private CreateOrUpdateElectrodeDialog? _createOrUpdateDialog;
    /// <summary>
    /// Starts as an empty array rather than null, so the Length checks in the toolbar work before
    /// the grid has reported any selection.
    /// </summary>
    private ElectrodeDto[] _selectedItems = [];
    private bool IsSingleItemSelected => _selectedItems.Length == 1;
    /// <summary>
    /// Single throws unless exactly one item is selected, so this is read only from the Edit
    /// button, which is enabled only when IsSingleItemSelected holds.
    /// </summary>
    private ElectrodeDto SelectedItem => _selectedItems.Single();

    /// <summary>
    /// Sequence numbers are fixed literals tied to each position in the code, which lets the
    /// renderer match frames between renders. Each nested RenderFragment starts again at 0 because
    /// it runs on its own builder.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ElPageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Electrodes")));
        builder.CloseComponent();

        builder.OpenComponent<MicrosoftLikeToolbar>(2);
        builder.AddComponentParameter(3, "ShowBackButton", true);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildToolbar);
        builder.CloseComponent();

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "p-2 bg-white border rounded d-flex flex-column gap-2");

        builder.OpenComponent<ElGrid<ElectrodeDto>>(7);
        builder.AddComponentParameter(8, "StateStorageKey", "electrodes");
        builder.AddComponentParameter(9, "ItemKeySelector", new Func<ElectrodeDto, Guid>(dto => dto.Id));
        builder.AddComponentParameter(10, "DataProvider", (IElGridDataProvider<ElectrodeDto>)DataProvider);
        // The expand toggle appears only for rows with a non-empty description or an image id. For
        // example, a row with neither gets no expander, so BuildExpandedRow never runs for it.
        builder.AddComponentParameter(11, "ShowExpandSelector", new Func<ElectrodeDto, bool>(dto =>
            !StringExtensions.IsNullOrEmpty(dto.Description) || dto.ComponentImageId.HasValue));
        // The span of 4 matches the four header cells written by BuildTableHead, so the expanded
        // content stretches across the whole row.
        builder.AddComponentParameter(12, "ExpandedColSpan", (short)4);
        builder.AddComponentParameter(13, "OnDeleteKey",
            EventCallback.Factory.Create<ElectrodeDto[]>(this, dtos => OnDeleteAsync(dtos)));
        builder.AddComponentParameter(14, "OnRowDoubleClick",
            EventCallback.Factory.Create<ElectrodeDto>(this, dto => OnEditAsync(dto)));
        builder.AddComponentParameter(15, "Settings", new ElGridSettings
        {
            EnableMultiSelect = true,
            EnableSearch = true,
            InitialPageSize = 15,
            MinRowHeight = "40px"
        });
        // The grid gets the current array and hands back a new one through SelectedItemsChanged.
        // Because that callback is created with this as receiver, the page re-renders after the
        // assignment and the toolbar's Enabled flags are worked out again.
        builder.AddComponentParameter(16, "SelectedItems", _selectedItems);
        builder.AddComponentParameter(17, "SelectedItemsChanged",
            EventCallback.Factory.Create<ElectrodeDto[]>(this, value => { _selectedItems = value; }));
        builder.AddAttribute(18, "TableHeadTemplate", (RenderFragment)BuildTableHead);
        builder.AddAttribute(19, "TableRowTemplate", (RenderFragment<ElectrodeDto>)(dto => row => BuildTableRow(row, dto)));
        builder.AddAttribute(20, "ExpandedRowContent", (RenderFragment<ElectrodeDto>)(dto => row => BuildExpandedRow(row, dto)));
        builder.CloseComponent();

        builder.OpenComponent<CreateOrUpdateElectrodeDialog>(21);
        // The dialog fields stay null until the first render has run this capture. The handlers
        // below dereference them with ! because they can only fire after that render.
        builder.AddComponentReferenceCapture(22, value => _createOrUpdateDialog = (CreateOrUpdateElectrodeDialog)value);
        builder.CloseComponent();

        builder.OpenComponent<ElDeleteDialog<ElectrodeDto>>(23);
        builder.AddComponentParameter(24, "ItemNameSelector", new Func<ElectrodeDto, string>(dto => dto.Name));
        builder.AddComponentParameter(25, "ItemTypeName", "Electrode");
        builder.AddComponentReferenceCapture(26, value => _deleteDialog = (ElDeleteDialog<ElectrodeDto>)value);
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void BuildToolbar(RenderTreeBuilder toolbar)
    {
        toolbar.OpenComponent<ElSeparator>(0);
        toolbar.CloseComponent();

        toolbar.OpenComponent<ElButton>(1);
        toolbar.AddComponentParameter(2, "Text", "Add");
        toolbar.AddComponentParameter(3, "Icon", FontAwesomeIcon.SquarePlus);
        toolbar.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddAsync));
        toolbar.CloseComponent();

        toolbar.OpenComponent<ElButton>(5);
        toolbar.AddComponentParameter(6, "Text", "Edit");
        toolbar.AddComponentParameter(7, "Icon", FontAwesomeIcon.PenToSquare);
        // Selecting two rows disables Edit, which keeps SelectedItem from throwing.
        toolbar.AddComponentParameter(8, "Enabled", IsSingleItemSelected);
        // SelectedItem is read when the button is clicked, not when the toolbar is built.
        toolbar.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnEditAsync(SelectedItem)));
        toolbar.CloseComponent();

        toolbar.OpenComponent<ElButton>(10);
        toolbar.AddComponentParameter(11, "Text", "Delete");
        toolbar.AddComponentParameter(12, "Icon", FontAwesomeIcon.TrashCan);
        // Delete works on any non-empty selection, unlike Edit, which needs exactly one row.
        toolbar.AddComponentParameter(13, "Enabled", _selectedItems.Length != 0);
        toolbar.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDeleteAsync(_selectedItems)));
        toolbar.CloseComponent();
    }

    private static void BuildTableHead(RenderTreeBuilder head)
    {
        // The empty header sits above the image column and shares its CSS class with the image
        // cell in BuildTableRow, so both get the same width.
        head.AddMarkupContent(0, "<th class=\"testcell-components__image-col\"></th>");
        head.AddMarkupContent(1, "<th>Name</th>");
        head.AddMarkupContent(2, "<th>Part Number</th>");
        head.AddMarkupContent(3, "<th>Description</th>");
    }

    private static void BuildTableRow(RenderTreeBuilder row, ElectrodeDto dto)
    {
        row.OpenComponent<ElGridCell>(0);
        row.AddComponentParameter(1, "CssClass", "testcell-components__image-col");
        row.AddAttribute(2, "ChildContent", (RenderFragment)(cell =>
        {
            cell.OpenComponent<DynamicFieldImage>(0);
            cell.AddComponentParameter(1, "ImageId", dto.ComponentImageId);
            cell.AddComponentParameter(2, "ImageCss", "testcell-components__list-image");
            cell.CloseComponent();
        }));
        row.CloseComponent();

        row.OpenComponent<ElGridCell>(3);
        row.AddComponentParameter(4, "ResponsiveLabel", "Name");
        row.AddAttribute(5, "ChildContent", (RenderFragment)(cell => cell.AddContent(0, dto.Name)));
        row.CloseComponent();

        row.OpenComponent<ElGridCell>(6);
        row.AddComponentParameter(7, "ResponsiveLabel", "Part Number");
        row.AddAttribute(8, "ChildContent", (RenderFragment)(cell => cell.AddContent(0, dto.PartNumber)));
        row.CloseComponent();

        row.OpenComponent<ElGridCell>(9);
        // The description does not wrap in the grid; the full text, with its line breaks kept,
        // shows in the expanded row.
        row.AddComponentParameter(10, "CssClass", "el-grid__column--nowrap w-40");
        row.AddComponentParameter(11, "ResponsiveLabel", "Description");
        row.AddAttribute(12, "ChildContent", (RenderFragment)(cell => cell.AddContent(0, dto.Description)));
        row.CloseComponent();
    }

    private static void BuildExpandedRow(RenderTreeBuilder row, ElectrodeDto dto)
    {
        row.OpenComponent<DetailsRow>(0);
        row.AddAttribute(1, "ChildContent", (RenderFragment)(details =>
        {
            // The image component is always added to the details, even when ComponentImageId is
            // null; only the description box depends on a condition.
            details.OpenComponent<DynamicFieldImage>(0);
            details.AddComponentParameter(1, "ImageId", dto.ComponentImageId);
            details.AddComponentParameter(2, "ImageCss", "testcell-components__expanded-image p-3");
            details.CloseComponent();

            // The description box appears only when the text is non-empty, so a row that expanded
            // only because it has an image shows just the image.
            if (!string.IsNullOrEmpty(dto.Description))
            {
                details.OpenComponent<DetailsBox>(3);
                details.AddComponentParameter(4, "Title", "Description");
                details.AddAttribute(5, "ChildContent", (RenderFragment)(box =>
                {
                    box.OpenElement(0, "div");
                    box.AddAttribute(1, "class", "pre-wrap text-break");
                    box.AddContent(2, dto.Description);
                    box.CloseElement();
                }));
                details.CloseComponent();
            }
        }));
        row.CloseComponent();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // The grid calls this factory to build each list request. A missing search gives a null
        // SearchString, and a missing page gives page 0 with size 0. For example, page index 2
        // with size 15 gives CurrentPage 2 and PageSize 15.
        DataProvider.QueryFactory = (elGridSearch, elGridPage) => new ListElectrodesQuery
        {
            SearchString = elGridSearch?.Term,
            CurrentPage = elGridPage?.Index ?? 0,
            PageSize = elGridPage?.Size ?? 0
        };
    }

    private async Task OnAddAsync()
    {
        // A command with no fields set opens the dialog for creating a new electrode.
        await _createOrUpdateDialog!
            .ShowAsync(new CreateOrUpdateElectrodeCommand())
            .ConfigureAwait(false);
    }
    private async Task OnEditAsync(ElectrodeDto dto)
    {
        // The image is fetched before the dialog opens, because the electrode DTO carries only the
        // image id and the dialog needs the Base64 data. An absent id is replaced with Guid.Empty,
        // so the query is still sent.
        var res = await ErrorHandledServerConnection.QueryAsync(new GetComponentImageQuery
            {
                ComponentImageId = dto.ComponentImageId ?? Guid.Empty
            })
            .ConfigureAwait(false);

        // The command is filled from the row and carries the electrode's Id, unlike the empty
        // command in OnAddAsync. ImageBase64 is null whenever the query result has no Value.
        await _createOrUpdateDialog!
            .ShowAsync(new CreateOrUpdateElectrodeCommand
            {
                ElectrodeId = dto.Id,
                PartNumber = dto.PartNumber,
                Name = dto.Name,
                Description = dto.Description,
                ImageBase64 = res.Value?.ImageBase64
            })
            .ConfigureAwait(false);
    }
    private async Task OnDeleteAsync(ElectrodeDto[] dtos)
    {
        // The same array the handler received, from the toolbar or the grid's delete key, is shown
        // in the dialog, so the user confirms exactly what will be removed.
        var res = await _deleteDialog!
            .ShowAsync(dtos)
            .ConfigureAwait(false);

        // Nothing is sent unless the dialog reports success. All selected ids then go out in one
        // command, with "delete electrodes" passed as the label for the call.
        if (res.Successful)
        {
            await ErrorHandledServerConnection
                .ExecuteAsync(new DeleteElectrodeCommand
                {
                    ElectrodeIds = dtos
                        .Select(i => i.Id)
                        .ToArray()
                }, "delete electrodes")
                .ConfigureAwait(false);
        }
    }
}
