/*
 * Backs a grid that lists lower plungers and lets the user add, edit or delete them through
 * dialogs. At startup the injected subscription data provider gets a factory that turns the grid's
 * search term and page into a list query. Add and edit both open the same create-or-update dialog:
 * add passes an empty command, and edit first fetches the item's image and then pre-fills the
 * command. Delete asks for confirmation before it sends one server command.
 */
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.TestCellComponents.Dialogs;
using SollaRix.Server.WebUi.Shared.Controls.Grids;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using SollaRix.Server.WebUi.Shared.DynamicFields;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Layout;
using SollaRix.Server.WebUi.Shared.Modals;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.TestCellComponents;

public partial class LowerPlungerList
{
    [Inject] private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; } = default!;
    [Inject] private ElGridSubscriptionDataProvider<LowerPlungerDto> DataProvider { get; set; } = default!;

    private ElDeleteDialog<LowerPlungerDto> _deleteDialog = default!;
    private CreateOrUpdateLowerPlungerDialog _createOrUpdateDialog = default!;

    private LowerPlungerDto[] _selectedItems = [];
    private bool IsSingleItemSelected => _selectedItems.Length == 1;
    /// <summary>
    /// Single() throws unless exactly one item is selected, so check IsSingleItemSelected before
    /// reading this.
    /// </summary>
    private LowerPlungerDto SelectedItem => _selectedItems.Single();

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // A missing search gives a null term, and a missing page gives index 0 and size 0. For
        // example, page index 2 with size 25 is passed through unchanged.
        DataProvider.QueryFactory = (elGridSearch, elGridPage) =>
            new ListLowerPlungersQuery
            {
                SearchString = elGridSearch?.Term,
                CurrentPage = elGridPage?.Index ?? 0,
                PageSize = elGridPage?.Size ?? 0,
            };
    }

    private async Task OnAddAsync()
    {
        await _createOrUpdateDialog
            .ShowAsync(new CreateOrUpdateLowerPlungerCommand())
            .ConfigureAwait(false);
    }

    private async Task OnEditAsync(LowerPlungerDto dto)
    {
        // An item without an image id queries with Guid.Empty, and a result with no value leaves
        // ImageBase64 null.
        var imageResult = await ErrorHandledServerConnection
            .QueryAsync(new GetComponentImageQuery
            {
                ComponentImageId = dto.ComponentImageId ?? Guid.Empty,
            })
            .ConfigureAwait(false);

        // Setting LowerPlungerId tells this command apart from the empty one that OnAddAsync
        // passes.
        await _createOrUpdateDialog
            .ShowAsync(new CreateOrUpdateLowerPlungerCommand
            {
                LowerPlungerId = dto.Id,
                MaterialId = dto.Material?.MaterialId,
                PartNumber = dto.PartNumber,
                Name = dto.Name,
                ControlHeight = dto.ControlHeight,
                Description = dto.Description,
                ImageBase64 = imageResult.Value?.ImageBase64,
            })
            .ConfigureAwait(false);
    }

    private async Task OnDeleteAsync(LowerPlungerDto[] dtos)
    {
        var deleteResult = await _deleteDialog.ShowAsync(dtos).ConfigureAwait(false);

        // Only a successful dialog result leads to deletion. All selected ids go out in a single
        // command.
        if (deleteResult.Successful)
        {
            await ErrorHandledServerConnection.ExecuteAsync(
                new DeleteLowerPlungerCommand()
                {
                    LowerPlungerIds = dtos.Select(i => i.Id).ToArray()
                },
                "delete lower plungers").ConfigureAwait(false);
        }
    }
}
