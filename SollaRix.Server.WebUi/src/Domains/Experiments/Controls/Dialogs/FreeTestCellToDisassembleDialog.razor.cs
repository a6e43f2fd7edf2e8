/*
 * Confirmation dialog shown before disassembling one or more test cells, listing each cell with
 * the experiment it is assigned to. The request carries cell/experiment pairs, and HasExperiments,
 * derived from them, switches the title, button text, intro line and closing question between
 * release-and-disassemble and plain-disassemble wording. The body groups cells by experiment into
 * table rows. The component registers itself with the injected dialog service after its first
 * render, once the captured ElDialog reference is set, and OpenAsync shows that dialog and
 * converts its result.
 */
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Shared.Dialogs;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Modals;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.Dialogs;

public class FreeTestCellToDisassembleDialog : ComponentBase, IDialog<
    FreeTestCellToDisassembleDialog.FreeEarlyDialogRequest, 
    bool>
{
    [Inject] 
    private IDialogService DialogService { get; set; } = null!;

    private ElDialog<FreeEarlyDialogRequest, bool> _dialog = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ElDialog<FreeEarlyDialogRequest, bool>>(0);
        // The title and button text are computed from each request when the dialog is shown, so
        // one instance serves requests with and without assigned experiments; this is why
        // ButtonTextFunc is passed instead of a fixed ButtonText.
        builder.AddComponentParameter(1, "Title", new Func<FreeEarlyDialogRequest, string>(r =>
            r.HasExperiments ? "Release from Experiment and Disassemble Test Cells?" : "Disassemble Test Cells?"));
        builder.AddComponentParameter(2, "Size", ModalSize.Small);
        builder.AddComponentParameter(3, "ButtonTextFunc", new Func<FreeEarlyDialogRequest, string>(r =>
            r.HasExperiments ? "Release and Disassemble" : "Disassemble"));
        builder.AddComponentParameter(4, "ButtonIcon", FontAwesomeIcon.HammerCrash);
        builder.AddComponentParameter(5, "ButtonColor", ThemeColor.Warning);
        builder.AddComponentParameter(6, "HideOnConfirm", true);
        builder.AddComponentParameter(7, "BodyTemplate", new RenderFragment<FreeEarlyDialogRequest>(RenderBody));
        builder.AddComponentReferenceCapture(22, value => _dialog = (ElDialog<FreeEarlyDialogRequest, bool>)value);
        builder.CloseComponent();
    }

    private static RenderFragment RenderBody(FreeEarlyDialogRequest request) => builder =>
    {
        // Cells without an experiment are grouped under an empty key, and because the empty string
        // sorts before any other name, they form the first row. Example: (C1, "Exp B"), (C2,
        // null), (C3, "Exp B") gives the rows [C2 | empty] and then [C1, C3 | Exp B], with cells
        // kept in input order inside each group.
        var groups = request.CellExperimentPairs
            .GroupBy(p => p.ExperimentName ?? "")
            .OrderBy(g => g.Key);

        if (request.HasExperiments)
        {
            builder.AddMarkupContent(8, "<div>\n\t\t\t\tYou are disassembling test cells that are currently assigned to experiments.\n\t\t\t</div>");
        }
        else
        {
            builder.AddMarkupContent(9, "<div>\n\t\t\t\tYou are disassembling the following test cells:\n\t\t\t</div>");
        }

        builder.OpenElement(10, "table");
        builder.AddAttribute(11, "class", "table table-sm mt-2");
        builder.AddMarkupContent(12, "<thead><tr><th>Test Cell(s)</th>\n\t\t\t\t<th>Assigned Experiment</th></tr></thead>\n\t\t\t");
        builder.OpenElement(13, "tbody");
        // An empty CellExperimentPairs collection leaves the tbody without rows and makes
        // HasExperiments false, so only the header and the plain wording appear.
        foreach (var group in groups)
        {
            builder.OpenElement(14, "tr");
            builder.OpenElement(15, "td");
            builder.AddContent(16, group.Select(i => i.CellTag).ToArray().JoinArrayByComma());
            builder.CloseElement();
            builder.AddMarkupContent(17, "\n\t\t\t\t\t");
            builder.OpenElement(18, "td");
            builder.AddContent(19, group.Key);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        if (request.HasExperiments)
        {
            builder.AddMarkupContent(20, "<div>Do you want to release all listed cells from their experiments and then disassemble them?</div>");
            // Returning here keeps the plain closing question from being rendered after the
            // release question.
            return;
        }

        builder.AddMarkupContent(21, "<div>Do you want to disassemble these test cells?</div>");
    };
    
    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        if (firstRender)
        {
            // Registered only after the first render, because the reference capture assigns
            // _dialog during rendering and OpenAsync dereferences it.
            DialogService.RegisterDialog<FreeEarlyDialogRequest, bool>(this);
        }
    }

    public async Task<IElDialogResult<bool>> OpenAsync(FreeEarlyDialogRequest request)
    {
        var dialogResult = await _dialog.ShowAsync(request).ConfigureAwait(false);
        return dialogResult.ToElDialogResult();
    }

    // Pairs of CellTag and its assigned Experiment name
    public sealed record CellExperimentPair(
        string CellTag,
        string? ExperimentName);

    public sealed record FreeEarlyDialogRequest(
        IReadOnlyCollection<CellExperimentPair> CellExperimentPairs
    ) : IDialogRequest<bool>
    {
        /// <summary>
        /// True when at least one pair has a non-null experiment name, so a single assigned cell
        /// switches the whole dialog to the release wording; an empty collection yields false.
        /// </summary>
        public bool HasExperiments => CellExperimentPairs.Any(p => p.ExperimentName != null);
    }
}
