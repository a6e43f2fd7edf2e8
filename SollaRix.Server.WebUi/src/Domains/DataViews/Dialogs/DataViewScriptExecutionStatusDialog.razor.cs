/*
 * Shows a small, centered, scrollable modal that hosts the script execution status widget for one
 * data view, and offers it to the dialog service as a dialog. BuildRenderTree builds the inner
 * ElDialog by hand and captures its reference into _dialog. OnAfterRender registers the component
 * on first render, so OpenAsync and the confirm handler rely on at least one render having
 * finished. OpenAsync shows the modal with a Request, and the confirm button hides it by passing
 * that same request back.
 */
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.WebUi.Domains.DataViews.Sidebars;
using SollaRix.Server.WebUi.Shared.Dialogs;
using SollaRix.Server.WebUi.Shared.Modals;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.DataViews.Dialogs;

public class DataViewScriptExecutionStatusDialog : ComponentBase, IDialog<DataViewScriptExecutionStatusDialog.Request, bool>
{
    [Inject] private IDialogService DialogService { get; set; } = null!;

    private SollaRix.Server.WebUi.Shared.Modals.ElDialog<Request, Request> _dialog = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ElDialog<Request, Request>>(0);
        builder.AddComponentParameter(1, "Centered", true);
        builder.AddComponentParameter(2, "Scrollable", true);
        builder.AddComponentParameter(3, "Size", ModalSize.Small);
        // When the request carries no title, the header falls back to "Script Status".
        builder.AddComponentParameter(4, "Title", new Func<Request, string>(c => c.Title ?? "Script Status"));
        builder.AddComponentParameter(5, "OnConfirmClick", EventCallback.Factory.Create<Request>(this, OnConfirmClickAsync));
        builder.AddComponentParameter(6, "ButtonText", "Close");

        // The body is built per request, so the widget gets that request's DataView and the id to
        // focus on.
        RenderFragment<Request> bodyTemplate = c => bodyBuilder =>
        {
            bodyBuilder.OpenElement(8, "div");
            bodyBuilder.AddAttribute(9, "class", "p-2");
            bodyBuilder.OpenComponent<DataViewScriptExecutionStatusWidget>(10);
            bodyBuilder.AddComponentParameter(11, "CssClass", "border p-2 rounded-1 bg-white");
            bodyBuilder.AddComponentParameter(12, "DataView", c.DataView);
            bodyBuilder.AddComponentParameter(13, "FocusOnScriptExecutionOrSlotId", c.FocusOnScriptExecutionOrSlotId);
            bodyBuilder.CloseComponent();
            bodyBuilder.CloseElement();
        };
        builder.AddAttribute(7, "BodyTemplate", bodyTemplate);

        // _dialog is assigned only when this capture runs during rendering, and stays null until
        // then.
        builder.AddComponentReferenceCapture(14, value => _dialog = (ElDialog<Request, Request>)value);
        builder.CloseComponent();
    }

    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            DialogService.RegisterDialog(this);
        }
        base.OnAfterRender(firstRender);
    }

    private async Task OnConfirmClickAsync(Request request)
    {
        await _dialog.HideAsync(request).ConfigureAwait(false);
    }

    public async Task<IElDialogResult<bool>> OpenAsync(Request request)
    {
        var result = await _dialog.ShowAsync(request).ConfigureAwait(false);
        // The converter ignores the returned request and yields true for it.
        return result.ToChangedTypeElDialogResult(_ => true);
    }

    public record Request(DataViewDto DataView, Guid? FocusOnScriptExecutionOrSlotId, string? Title = null, string ButtonText = "Close") : IDialogRequest<bool>;
}
