/*
 * Confirmation dialog asking whether a test cell still used by another experiment should be
 * released from it and then added. The component renders a small, warning-colored ElDialog whose
 * body shows the request's cell tag and current experiment name, and it captures a reference to
 * that dialog. After its first render it registers itself with the injected dialog service, which
 * is how callers reach OpenAsync. OpenAsync shows the captured dialog and turns its outcome into
 * an IElDialogResult<bool>.
 */
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.WebUi.Shared.Dialogs;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Modals;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.Dialogs;

public class FreeTestCellToAddDialog : ComponentBase, IDialog<FreeTestCellToAddDialog.FreeEarlyDialogRequest, bool>
{
    [Inject] 
    private IDialogService DialogService { get; set; } = null!;

    /// <summary>
    /// Assigned by the reference capture in BuildRenderTree and unset until the first render, so
    /// OpenAsync only works after that render.
    /// </summary>
    private ElDialog<FreeEarlyDialogRequest, bool> _dialog = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ElDialog<FreeEarlyDialogRequest, bool>>(0);
        // ElDialog takes the title as a function of the request; this one ignores the request and
        // always returns the same text.
        builder.AddComponentParameter(1, "Title", new Func<FreeEarlyDialogRequest, string>(_ => "Release Test Cell from Experiment?"));
        builder.AddComponentParameter(2, "Size", ModalSize.Small);
        builder.AddComponentParameter(3, "ButtonText", "Release and Add");
        builder.AddComponentParameter(4, "ButtonIcon", FontAwesomeIcon.ArrowUpFromSquare);
        builder.AddComponentParameter(5, "ButtonColor", ThemeColor.Warning);
        builder.AddComponentParameter(6, "HideOnConfirm", true);
        builder.AddComponentParameter(7, "BodyTemplate", new RenderFragment<FreeEarlyDialogRequest>(RenderBody));
        builder.AddComponentReferenceCapture(20, value => _dialog = (ElDialog<FreeEarlyDialogRequest, bool>)value);
        builder.CloseComponent();
    }

    private static RenderFragment RenderBody(FreeEarlyDialogRequest request) => builder =>
    {
        builder.OpenElement(8, "div");
        builder.AddMarkupContent(9, "\n\t\t\tYou are adding a test cell that is currently used in the experiment\n\t\t\t'");
        builder.AddContent(10, request.CurrentExperimentName);
        builder.AddMarkupContent(11, "'.\n\t\t");
        builder.CloseElement();
        builder.AddMarkupContent(12, "\n\t\t<br>\n\t\t");
        builder.AddMarkupContent(13, "<div>It is possible to release a cell, if all scripts are finished.</div>\n\t\t<br>\n\t\t");
        builder.OpenElement(14, "div");
        builder.AddContent(15, "Do you want to release ");
        builder.AddContent(16, request.CellTag);
        builder.AddContent(17, " from '");
        builder.AddContent(18, request.CurrentExperimentName);
        builder.AddContent(19, "'?");
        builder.CloseElement();
    };
    
    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        // Registration waits for the first render because _dialog is filled by the reference
        // capture during rendering; registering earlier would expose an OpenAsync that
        // dereferences an unset field.
        if (firstRender)
        {
            DialogService.RegisterDialog<FreeEarlyDialogRequest, bool>(this);
        }
    }

    public async Task<IElDialogResult<bool>> OpenAsync(FreeEarlyDialogRequest request)
    {
        // The continuation after ConfigureAwait(false) only converts the result and touches no
        // component state, so it does not need the renderer's context.
        var dialogResult = await _dialog.ShowAsync(request).ConfigureAwait(false);
        return dialogResult.ToElDialogResult();
    }

    public sealed record FreeEarlyDialogRequest(string CellTag, string CurrentExperimentName) : IDialogRequest<bool>;
}
