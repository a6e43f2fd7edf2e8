/*
 * Renders an HxButton with an info-circle icon as the trigger of an HxPopover showing Title and
 * HtmlContent. Both parameters are required and default to empty strings.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SollaRix.Server.WebUi.Shared.Icons;

namespace SollaRix.Server.WebUi.Shared;

public class HelpPopup : ComponentBase
{
    [Parameter]
    public required string Title { get; set; } = "";
    
    [Parameter]
    public required string HtmlContent { get; set; } = "";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<HxPopover>(0);
        builder.AddComponentParameter(1, "Title", Title);
        builder.AddComponentParameter(2, "Content", HtmlContent);
        // Html true makes the popover treat HtmlContent as markup rather than plain text.
        builder.AddComponentParameter(3, "Html", true);
        builder.AddComponentParameter(4, "WrapperCssClass", "align-content-center");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<HxButton>(6);
            content.AddComponentParameter(7, "Icon", (IconBase)FontAwesomeIcon.CircleInfo);
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
