/*
 * Blazor component that asks the user to confirm deleting charts from a data view and then deletes
 * them. It draws a generic delete dialog: the title comes from the chart list, the body lists each
 * chart's title, and confirming sends one delete command. The dialog registers itself with the
 * dialog service after its first render, so requests can open it through OpenAsync. ShowAsync
 * opens it directly. Both rely on the dialog reference captured during rendering.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.ScriptExecutions.Charts.Extensions;
using SollaRix.Server.WebUi.Shared.Dialogs;
using SollaRix.Server.WebUi.Shared.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Linq;
using System.Threading.Tasks;
using DataViewChartsDeleteCommand = SollaRix.Server.Domain.Measurements.Contract.DataViews.DataViewChartsDeleteCommand;

namespace SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions;

public class DeleteChartsDialog : ComponentBase, IDialog<DeleteChartsDialog.DeleteChartsDialogParameter, bool>
{
    /// <summary>
    /// Set by the reference capture in BuildRenderTree. ShowAsync and OpenAsync use it, so the
    /// component must have rendered before either is called.
    /// </summary>
    private ElDeleteDialog<DeleteChartsDialogParameter> _deleteModal = default!;

    [Inject]
    private IDialogService DialogService { get; set; } = default!;

    [Inject]
    private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; } = default!;

    /// <summary>
    /// Holds the data view that owns the charts and the charts to remove. The data view is used for
    /// the chart titles and for the command's id.
    /// </summary>
    public record DeleteChartsDialogParameter(DataViewDto DataView, ChartSettingsDto[] Charts) : IDialogRequest<bool>;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ElDeleteDialog<DeleteChartsDialogParameter>>(0);
        // The title is built for each request from the chart array through CalculateItemTypeName,
        // so its wording follows the charts passed in.
        builder.AddComponentParameter(1, "TitleSelector", new Func<DeleteChartsDialogParameter, string>(
            parameter => "Delete " + ElDeleteDialogBody<ChartSettingsDto>.CalculateItemTypeName("Chart", parameter.Charts)));
        builder.AddComponentParameter(2, "OnConfirmClick", EventCallback.Factory.Create<DeleteChartsDialogParameter>(
            this, new Func<DeleteChartsDialogParameter, Task>(this.OnConfirmClickAsync)));
        builder.AddAttribute(3, "BodyTemplate", (RenderFragment<DeleteChartsDialogParameter>)(parameter => bodyBuilder =>
        {
            bodyBuilder.OpenComponent<ElDeleteDialogBody<ChartSettingsDto>>(4);
            bodyBuilder.AddComponentParameter(5, "ItemTypeName", "Chart");
            bodyBuilder.AddComponentParameter(6, "ItemsToDelete", parameter.Charts);
            // Each chart's shown name is built with the data view it belongs to.
            bodyBuilder.AddComponentParameter(7, "ItemNameSelector", new Func<ChartSettingsDto, string>(
                chart => chart.CreateChartTitle(parameter.DataView)));
            bodyBuilder.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(8, value => this._deleteModal = (ElDeleteDialog<DeleteChartsDialogParameter>)value);
        builder.CloseComponent();
    }

    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);
        if (firstRender)
        {
            // Registered once, after the first render, when _deleteModal has already been
            // captured. From then on the dialog service can send DeleteChartsDialogParameter
            // requests to OpenAsync.
            this.DialogService.RegisterDialog<DeleteChartsDialogParameter, bool>(this);
        }
    }

    public async Task ShowAsync(DataViewDto dataView, ChartSettingsDto[] chartsToDelete)
    {
        await this._deleteModal.ShowAsync(new DeleteChartsDialogParameter(dataView, chartsToDelete)).ConfigureAwait(false);
    }

    public async Task<IElDialogResult<bool>> OpenAsync(DeleteChartsDialogParameter request)
    {
        IElDialogResult<bool> result = (await this._deleteModal.ShowAsync(request).ConfigureAwait(false)).ToElDialogResult();
        // The dialog's result is converted, and its value is then replaced by true through the
        // mapping lambda.
        return result.ToChangedTypeElDialogResult(_ => true);
    }

    private async Task OnConfirmClickAsync(
        DeleteChartsDialogParameter parameter)
    {
        // One command covers all selected charts: the data view id plus an array of their ids. It
        // goes through ErrorHandledServerConnection with the label "Delete charts".
        await this.ErrorHandledServerConnection.ExecuteAsync(new DataViewChartsDeleteCommand()
        {
            DataViewId = parameter.DataView.Id,
            ChartIds = parameter.Charts.Select(i => i.Id).ToArray()
        },
        "Delete charts").ConfigureAwait(false);
    }

}
