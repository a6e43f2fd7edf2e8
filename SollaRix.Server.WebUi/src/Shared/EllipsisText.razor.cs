/*
 * Shows Text inline and cuts it with "..." when it exceeds MaxLength. When ShowToolTip is true,
 * the cut text sits inside an ElTooltip2 that carries the full Text. Nothing is rendered for null
 * or empty Text. Unmatched attributes are captured in AdditionalAttributes and applied to
 * whichever outer element or component is produced.
 */
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using global::SollaRix.Server.WebUi.Shared.TooltipsAndOthers;

namespace SollaRix.Server.WebUi.Shared;

public class EllipsisText : ComponentBase
{
    [Parameter] public string? Text { get; set; }
    [Parameter, EditorRequired] public required int MaxLength { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public IReadOnlyDictionary<string, object> AdditionalAttributes { get; set; } = default!;
    [Parameter] public TooltipPlacement TooltipPlacement { get; set; } = TooltipPlacement.Right;
    [Parameter] public bool ShowToolTip { get; set; } = true;

    /// <summary>
    /// Keeps MaxLength - 3 characters plus "...". For example, a 10-character text with MaxLength 8
    /// gives 5 characters and "...". With MaxLength below 3 the slice is empty, and "..." alone can
    /// exceed MaxLength.
    /// </summary>
    private string TruncatedText => string.IsNullOrEmpty(Text) || Text.Length <= MaxLength
        ? Text ?? string.Empty
        : Text[..Math.Max(0, MaxLength - 3)] + "...";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (string.IsNullOrEmpty(Text))
        {
            return;
        }

        // Text that fits is shown whole, with no tooltip.
        if (Text.Length <= MaxLength)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-inline");
            builder.AddMultipleAttributes(2, AdditionalAttributes);
            builder.AddContent(3, Text);
            builder.CloseElement();
            return;
        }

        if (ShowToolTip)
        {
            builder.OpenComponent<ElTooltip2>(4);
            builder.AddComponentParameter(5, "Text", Text);
            builder.AddComponentParameter(6, "TooltipPlacement", TooltipPlacement);
            // Here the extra attributes go to the tooltip component rather than to a div.
            builder.AddMultipleAttributes(7, AdditionalAttributes);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(content => content.AddContent(9, TruncatedText)));
            builder.CloseComponent();
            return;
        }

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "d-inline");
        builder.AddMultipleAttributes(12, AdditionalAttributes);
        builder.AddContent(13, TruncatedText);
        builder.CloseElement();
    }
}
