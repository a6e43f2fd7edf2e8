/*
 * Renders a read-only form field for a selected value that is absent from the data source. A
 * disabled warning icon sits on the left, the text in the middle, and a warning-coloured button on
 * the right that clears the selection through OnReset. A help popup follows that button unless the
 * popup content is blank. The component keeps no state; each render is built from its parameters
 * alone.
 */
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Icons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;

namespace SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions.Selections;
public class NotInDataSourceField : ComponentBase
{
    [Parameter]
    public required string Label { get; set; }

    [Parameter]
    public required string Text { get; set; }

    [Parameter]
    public EventCallback OnReset { get; set; }

    [Parameter]
    public InputSize Size { get; set; }
    [Parameter]
    public string CssClass { get; set; } = string.Empty;

    [Parameter]
    public string TooltipTitle { get; set; } = "Not found in data source";

    /// <summary>
    /// The content is passed on as HTML, so the break tags render as line breaks; setting it to
    /// empty or whitespace removes the popup entirely.
    /// </summary>
    [Parameter]
    public string TooltipHtmlContent { get; set; } = "The selected value(s) are not present in the data source. <br/> This may be because the script has not yet started. " +
                                                     "<br/> Alternatively, it could be due to a missing column in the 'Output' file or an incompatible unit.";

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Sequence numbers are fixed per source position so the renderer can diff frames; they
        // must stay unique and constant, never computed at runtime.
        __builder.OpenComponent<HxFormValue>(0);
        __builder.AddComponentParameter(1, "CssClass", (object?) CssClass);
        __builder.AddComponentParameter(2, "InputSize", (object?) (InputSize?) Size);
        __builder.AddComponentParameter(3, "Label", (object?) Label);
        __builder.AddAttribute(4, "InputGroupStartTemplate", (RenderFragment) (__builder2 =>
        {
            __builder2.OpenComponent<HxButton>(5);
            __builder2.AddComponentParameter(6, "Icon", (object?) FontAwesomeIcon.TriangleExclamation);
            __builder2.AddComponentParameter(7, "Color", (object?) ThemeColor.Warning);
            // Disabling the button makes it a non-interactive warning badge rather than an action.
            __builder2.AddComponentParameter(8, "Enabled", (object?) false);
            __builder2.CloseComponent();
        }));
        __builder.AddAttribute(9, "ValueTemplate", (RenderFragment) (__builder2 =>
        {
            __builder2.OpenElement(10, "div");
            // Growing to fill the space keeps the text stretched between the two buttons and
            // vertically centred.
            __builder2.AddAttribute(11, "style", "flex-grow: 1; align-content: center;");
            __builder2.AddContent(12, Text);
            __builder2.CloseElement();
        }));
        __builder.AddAttribute(13, "InputGroupEndTemplate", (RenderFragment) (__builder2 =>
        {
            __builder2.OpenComponent<HxButton>(14);
            __builder2.AddComponentParameter(15, "Icon", (object?) FontAwesomeIcon.XmarkLarge);
            __builder2.AddComponentParameter(16, "CssClass", (object?) "rounded-end");
            __builder2.AddComponentParameter(17, "Color", (object?) ThemeColor.Warning);
            // Creating the callback with this component as receiver makes it re-render after the
            // click; an unset OnReset completes without doing anything.
            __builder2.AddComponentParameter(18, "OnClick", (object?) EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, (async () => await OnReset.InvokeAsync().ConfigureAwait(false))));
            __builder2.CloseComponent();
            // Skipped when the content is blank, so no empty popup icon appears.
            if (!TooltipHtmlContent.IsNullOrWhiteSpace())
            {
                __builder2.OpenComponent<HelpPopup>(19);
                __builder2.AddComponentParameter(20, "Title", (object?) TooltipTitle);
                __builder2.AddComponentParameter(21, "HtmlContent", (object?) TooltipHtmlContent);
                __builder2.CloseComponent();
            }
        }));
        __builder.CloseComponent();
    }
}
