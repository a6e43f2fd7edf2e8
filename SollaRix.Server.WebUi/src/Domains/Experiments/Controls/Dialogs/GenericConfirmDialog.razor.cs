/*
 * Shows a confirmation dialog whose title, message and button text come from a request, and
 * returns whether the user confirmed. The component renders a single ElDialog and captures a
 * reference to it. After its first render it registers itself with the dialog service. OpenAsync
 * wraps the caller's request in a context, shows the captured dialog and awaits the result it is
 * hidden with. The confirm button hides it with Confirmed set to true.
 */
using SollaRix.Server.WebUi.Shared.Dialogs;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Modals;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.Dialogs;

public class GenericConfirmDialog : ComponentBase, IDialog<GenericConfirmDialog.GenericConfirmDialogRequest,
    GenericConfirmDialog.GenericConfirmDialogResult>
{
    /// <summary>
    /// Set by the reference capture during rendering, so OpenAsync and the confirm handler only
    /// work once the component has rendered.
    /// </summary>
    private ElDialog<GenericConfirmDialogContext, GenericConfirmDialogResult> _dialog;

    [Inject]
    private IDialogService DialogService { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ElDialog<GenericConfirmDialogContext, GenericConfirmDialogResult>>(0);
        builder.AddComponentParameter(1, "Centered", true);
        builder.AddComponentParameter(2, "Title",
            new Func<GenericConfirmDialogContext, string>(context => context.Request.Title));
        builder.AddComponentParameter(3, "OnConfirmClick",
            EventCallback.Factory.Create<GenericConfirmDialogContext>(this, OnConfirmClickAsync));
        builder.AddComponentParameter(4, "ConfirmDisabled",
            new Func<GenericConfirmDialogContext, bool>(_ => false));
        builder.AddComponentParameter(5, "ButtonTextFunc",
            new Func<GenericConfirmDialogContext, string>(c => c.Request.Action));
        builder.AddComponentParameter(6, "ButtonIcon", FontAwesomeIcon.Check);
        // The body fragment receives the context the dialog was shown with and renders the
        // request's message as text inside a div.
        builder.AddAttribute(7, "BodyTemplate",
            (RenderFragment<GenericConfirmDialogContext>)(request => body =>
            {
                body.OpenElement(8, "div");
                body.AddContent(9, request.Request.Message);
                body.CloseElement();
            }));
        builder.AddComponentReferenceCapture(10,
            reference => _dialog = (ElDialog<GenericConfirmDialogContext, GenericConfirmDialogResult>)reference);
        builder.CloseComponent();
    }

    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        // Registering only on the first render avoids repeated registration, and it happens after
        // the reference capture has set the dialog field.
        if (firstRender)
        {
            DialogService.RegisterDialog<GenericConfirmDialogRequest, GenericConfirmDialogResult>(this);
        }
    }

    private async Task OnConfirmClickAsync(GenericConfirmDialogContext request)
    {
        await _dialog.HideAsync(new GenericConfirmDialogResult {Confirmed = true}).ConfigureAwait(false);
    }

    public async Task<IElDialogResult<GenericConfirmDialogResult>> OpenAsync(GenericConfirmDialogRequest request)
    {
        var dialogRequest = new GenericConfirmDialogContext {Request = request};

        // The raw result from ShowAsync is converted into the interface type that callers receive.
        return (await _dialog.ShowAsync(dialogRequest).ConfigureAwait(false)).ToElDialogResult();
    }

    public record GenericConfirmDialogResult
    {
        public required bool Confirmed { get; set; }
    }

    public record GenericConfirmDialogRequest : IDialogRequest<GenericConfirmDialogResult>
    {
        public required string Title { get; set; }

        public required string Message { get; set; }

        public required string Action { get; set; }
    }

    public record GenericConfirmDialogContext
    {
        public required GenericConfirmDialogRequest Request { get; set; }
    }
}
