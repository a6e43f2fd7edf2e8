/*
 * Renders a bold heading div with a bottom border showing Title, appending CssClass to the fixed
 * classes; an unset CssClass leaves only the base class string.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.Scripts.Composer.Controls;

public class ComposerCardHeader : ComponentBase
{
    [Parameter, EditorRequired]
    public required string Title { get; set; }

    [Parameter]
    public string CssClass { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "text-bold border-bottom mb-3 " + CssClass);
        builder.AddContent(2, Title);
        builder.CloseElement();
    }
}
