/*
 * Sets the document title through PageTitle to ChildContent, a space, and " - " plus the cascaded
 * connection's HostName when one exists. With HostName "srv" and ChildContent "Home", the title is
 * "Home  - srv".
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace SollaRix.Server.WebUi.Shared;

public class ElPageTitle : ComponentBase
{
    [CascadingParameter] 
    protected ServerConnectionContext? ConnectionState { get; set; }
    
    [Parameter] 
    public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, ChildContent);
            title.AddContent(3, " ");
            // Without a host name an empty string is added, so the title keeps a trailing space.
            title.AddContent(4, ConnectionState?.HostName != null ? " - " + ConnectionState?.HostName : "");
        }));
        builder.CloseComponent();
    }
}
