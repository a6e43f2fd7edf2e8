/*
 * Renders a Help link button that opens the documentation page for Documentation.Path in a new
 * tab. The absolute URL is built by passing ElNavigationTargets' path through NavigationManager.
 */
using SollaRix.Server.WebUi.Documentations.Models;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Navigations;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.JSInterop;

namespace SollaRix.Server.WebUi.Shared;

public class ElHelpButton : ComponentBase
{
	protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
	{
		__builder.OpenComponent<ElLinkButtonLink>(0);
		__builder.AddComponentParameter(1, "Text", "Help");
		__builder.AddComponentParameter(2, "CssClass", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(CssClass));
		// Documentation must be non-null, because its Path is read on every render to build the
		// Href.
		__builder.AddComponentParameter(3, "Href", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(NavigationManager.ToAbsoluteUri(Shared.Navigations.ElNavigationTargets.GetDocumentationPageNavigationPath(Documentation.Path)).ToString()));
		__builder.AddComponentParameter(4, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Color));
		__builder.AddComponentParameter(5, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Size));
		__builder.AddComponentParameter(6, "Target", "_blank");
		// noopener noreferrer stops the new tab from reaching this page through window.opener and
		// withholds the referrer.
		__builder.AddComponentParameter(7, "Rel", "noopener noreferrer");
		__builder.AddComponentParameter(8, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(FontAwesomeIcon.CircleQuestion));
		__builder.CloseComponent();
	}

	[Parameter]
	public DocPathInfo Documentation { get; set; }

	[Parameter]
	public string CssClass { get; set; }

	[Parameter]
	public ButtonSize Size { get; set; }

	[Inject]
	private NavigationManager NavigationManager { get; set; }

	[Inject]
	private IJSRuntime JsRuntime { get; set; }

	/// <summary>
	/// Defaults to Link, so the help entry looks like a text link unless the caller picks another
	/// colour.
	/// </summary>
	[Parameter]
	public ThemeColor Color { get; set; } = ThemeColor.Link;
}
