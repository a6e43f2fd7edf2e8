/*
 * Renders a footer row holding two buttons at opposite ends: a primary "Create and Apply" button
 * and a light "Cancel" button. Each button forwards its click to a callback supplied by the
 * parent. The component keeps no state of its own, so all behaviour comes from the two callback
 * parameters.
 */
using SollaRix.Server.WebUi.Shared;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.Composition;

public class ComponentCreationFooter : ComponentBase
{
	/// <summary>
	/// Raised when the primary button is clicked.
	/// </summary>
	[Parameter]
	public EventCallback OnCreateAndApply { get; set; } = default!;
	/// <summary>
	/// Raised when the Cancel button is clicked.
	/// </summary>
	[Parameter]
	public EventCallback OnCancel { get; set; } = default!;

	/// <summary>
	/// Each sequence number is a fixed literal, which lets the renderer's diff match elements and
	/// parameters across renders. Added or moved steps need their own unique numbers.
	/// </summary>
	protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
	{
		// The justify-content-between flex layout pushes the first button to the left edge and the
		// second to the right.
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "d-flex justify-content-between");
		builder.OpenComponent<ElButton>(2);
		builder.AddComponentParameter(3, "Icon", (object)global::SollaRix.Server.WebUi.Shared.Icons.FontAwesomeIcon.CaretLeft);
		builder.AddComponentParameter(4, "Text", (object)"Create and Apply");
		// The parameterless callback is wrapped as a MouseEventArgs callback to match the button's
		// OnClick type, and the mouse arguments are dropped.
		builder.AddComponentParameter(5, "OnClick", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, OnCreateAndApply)));
		builder.AddComponentParameter(6, "Color", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor>(ThemeColor.Primary));
		builder.CloseComponent();
		builder.AddMarkupContent(7, "\n\n\t");
		builder.OpenComponent<ElButton>(8);
		builder.AddComponentParameter(9, "Text", (object)"Cancel");
		builder.AddComponentParameter(10, "OnClick", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, OnCancel)));
		// The Light color visually sets Cancel apart from the Primary action.
		builder.AddComponentParameter(11, "Color", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor>(ThemeColor.Light));
		builder.CloseComponent();
		builder.CloseElement();
	}
}
