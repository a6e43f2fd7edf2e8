/*
 * Renders an HxProgress holding one HxProgressBar, with a label placed according to progress.
 * Below half of MaxValue the bar gets an empty label, and the text appears in a centered span
 * beside it. At or above half, the label is drawn inside the bar. Label and Label1 share the same
 * threshold, so the text is shown exactly once.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Shared;

public class ElProgressBar : ComponentBase
{
    [Parameter]
    public required double Value { get; set; }

    [Parameter]
    public string? CustomLabel { get; set; }

    [Parameter]
    public string? CssClassContainer { get; set; }

    [Parameter]
    public bool Animated { get; set; } = true;
    
    [Parameter]
    public float MaxValue { get; set; } = 100;

    /// <summary>
    /// The default label uses Value directly, not a percentage of MaxValue. With MaxValue 200 and
    /// Value 100, it reads "100%".
    /// </summary>
    public string Label => CustomLabel ?? $"{Value}%";

    public string Label1
    {
        get
        {
            // With MaxValue 100, Value 30 gives "" here, and Value 60 gives the full Label.
            return Value < MaxValue / 2 ? "" : Label;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", CssClassHelper.Combine("el-progress-bar__container", CssClassContainer));
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "el-progress-bar__bar");
        builder.OpenComponent<HxProgress>(4);
        // Animation stops once Value reaches MaxValue, even when Animated is true.
        builder.AddComponentParameter(5, "Animated", Value < MaxValue && Animated);
        builder.AddComponentParameter(6, "MaxValue", MaxValue);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<HxProgressBar>(8);
            content.AddComponentParameter(9, "Value", (float)Value);
            content.AddComponentParameter(10, "Label", Label1);
            content.CloseComponent();

            // Same test as Label1, so the external span appears only when the bar's own label is
            // empty.
            if (Value < MaxValue / 2)
            {
                content.OpenElement(11, "span");
                content.AddAttribute(12, "class", "flex-grow-1 text-center");
                content.AddContent(13, Label);
                content.CloseElement();
            }
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }
}
