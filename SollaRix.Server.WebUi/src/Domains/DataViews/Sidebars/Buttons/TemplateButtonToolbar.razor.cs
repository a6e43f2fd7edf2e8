/*
 * Lets the user manage chart templates for the current data view: most actions open a dialog to
 * pick or name templates, then send one command through the error-handled server connection. A
 * dialog that does not return a successful result sends nothing. Create, update and set-as-default
 * all capture the charts' current state through UiSettingsHelper, combining the zoom service, the
 * UiSettings parameter and the data view. Set-as-default skips the dialog entirely.
 */
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Domain.Measurements.Contract.DataViews.Requests;
using SollaRix.Server.Domain.Measurements.Contract.Templates;
using SollaRix.Server.Domain.Measurements.Contract.Templates.Requests;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.DataViews.Filters;
using SollaRix.Server.WebUi.Domains.DataViews.Helpers;
using static SollaRix.Server.WebUi.Domains.DataViews.Templates.SelectChartTemplateDialog;
using static SollaRix.Server.WebUi.Domains.DataViews.Templates.CreateChartTemplateDialog;
using SollaRix.Server.WebUi.Domains.DataViews.UiSettings;
using SollaRix.Server.WebUi.Shared.Dialogs;
using SollaRix.Server.WebUi.Shared.Icons;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Microsoft.Extensions.DependencyInjection;

namespace SollaRix.Server.WebUi.Domains.DataViews.Sidebars.Buttons;

public partial class TemplateButtonToolbar : ComponentBase
{
    [Parameter]
    [EditorRequired]
    public required DataViewDto DataView { get; set; }

    [Parameter]
    [EditorRequired]
    public required DataViewPageChartsAreaUiSettings UiSettings { get; set; }

    [Inject]
    private IDialogService DialogService { get; set; } = default!;

    [Inject]
    private IChartZoomService ChartZoomService { get; set; } = default!;

    [Inject]
    private IErrorHandledServerConnection ServerConnection { get; set; } = default!;

    [Parameter]
    public string? CssClass { get; set; } = "";

    private async Task OnSelectAndApplyAsync()
    {
        // The same selection dialog is reused for apply, update and delete; only the title and
        // confirm-button text differ. The data view type is passed so the dialog can offer
        // templates of that type.
        IElDialogResult<ChartsTemplateDto[]> result = await DialogService.ShowDialogAsync<ChartsTemplateDto[]>(new SelectChartTemplateDialogRequest(DataView.Type, "Select Chart Template to Apply", "Apply")).ConfigureAwait(false);

        // Any unsuccessful result, such as a dismissed dialog, ends the handler without contacting
        // the server.
        if (result.Successful)
        {
            // Every selected template is sent in one command, so choosing three templates applies
            // all three to this data view.
            await ServerConnection
                .ExecuteAsync(new ApplyAsTemplateToChartsCommand
                {
                    DataViewId = DataView.Id,
                    ChartTemplateIds = result.Value.Select(i => i.Id).ToArray(),
                }, "Apply chart template to data view").ConfigureAwait(false);
        }
    }

    private async Task OnCreateAsync()
    {
        // This dialog collects only a name. The settings stored in the template come from the
        // charts as they are now, not from the dialog.
        IElDialogResult<CreateChartTemplateDialogResult> result = await DialogService.ShowDialogAsync<CreateChartTemplateDialogResult>(new CreateChartTemplateDialogRequest(DataView.Type)).ConfigureAwait(false);

        if (result.Successful)
        {
            // A fresh Guid is generated for each call, so every successful create targets a new id
            // instead of overwriting an existing template.
            await ServerConnection
                .ExecuteAsync(new CreateOrUpdateChartsTemplateCommand
                {
                    Id = Guid.NewGuid(),
                    Name = result.Value!.Name,
                    BasedOnDataViewId = DataView.Id,
                    UiSettings = await UiSettingsHelper.GetCurrentChartSettingsAsync(ChartZoomService, this.UiSettings, DataView).ConfigureAwait(false),
                }, "Create chart template from current data view").ConfigureAwait(false);
        }
    }

    private async Task OnUpdateAsync()
    {
        IElDialogResult<ChartsTemplateDto[]> result = await DialogService.ShowDialogAsync<ChartsTemplateDto[]>(new SelectChartTemplateDialogRequest(DataView.Type, "Select Chart Template To Update", "Update")).ConfigureAwait(false);

        if (result.Successful)
        {
            // Only the first selected template is updated; any further selections are ignored. Its
            // id and name are kept, while its settings and source data view are replaced.
            var chartTemplateDto = result.Value.First();

            // The current chart settings are awaited inside the object initializer, so they are
            // captured before the command is sent.
            await ServerConnection
                .ExecuteAsync(new CreateOrUpdateChartsTemplateCommand
                {
                    Id = chartTemplateDto.Id,
                    Name = chartTemplateDto.Name,
                    BasedOnDataViewId = DataView.Id,
                    UiSettings = await UiSettingsHelper.GetCurrentChartSettingsAsync(ChartZoomService, this.UiSettings, DataView).ConfigureAwait(false),
                }, "Update chart template").ConfigureAwait(false);
        }
    }

    private async Task OnDeleteAsync()
    {
        IElDialogResult<ChartsTemplateDto[]> result = await DialogService.ShowDialogAsync<ChartsTemplateDto[]>(new SelectChartTemplateDialogRequest(DataView.Type, "Select Chart Template To Delete", "Delete")).ConfigureAwait(false);

        if (result.Successful)
        {
            // All selected ids go in a single command, so deleting several templates takes one
            // server round trip.
            await ServerConnection
                .ExecuteAsync(new DeleteChartsTemplatesCommand
                {
                    ChartsTemplateIds = result.Value.Select(i => i.Id).ToArray(),
                }, "Delete chart template(s)").ConfigureAwait(false);
        }
    }

    private async Task OnSetAsDefaultAsync()
    {
        // No confirmation dialog is shown here: a click immediately stores the current chart
        // settings of this data view as the default.
        await ServerConnection
            .ExecuteAsync(new SetAsDefaultChartsTemplateCommand
            {
                BasedOnDataViewId = DataView.Id,
                UiSettings = await UiSettingsHelper.GetCurrentChartSettingsAsync(ChartZoomService, this.UiSettings, DataView).ConfigureAwait(false),
            }, "Set default chart template").ConfigureAwait(false);
    }
}
