/*
 * Renders a page titled "Blank" whose only body text asks the user to reopen the page, so any
 * visitor who sees it knows the page did not load as intended.
 */
using SollaRix.Server.WebUi.Domains.Blanks;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.Blanks;

[Route("/blank")]
public class Blank : ComponentBase {
	// language=HTML
	protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) {
		__builder.OpenComponent<global::SollaRix.Server.WebUi.Shared.ElPageTitle>(0);
		__builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder2 => { __builder2.AddContent(2, "Blank"); }));
		__builder.CloseComponent();
		// Fixed markup follows the title component and has no dynamic content.
		__builder.AddMarkupContent(3, "\n\nPlease reopen this page if you can see this message.\n\n");
	}
}
