// Stand-in for Havit.Blazor: renders the icon's own renderer component.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Havit.Blazor.Components.Web;

public class HxIcon : ComponentBase
{
	[Parameter] public IconBase Icon { get; set; }
	[Parameter] public string CssClass { get; set; }
	[Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> AdditionalAttributes { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		if (Icon == null)
		{
			return;
		}
		builder.OpenComponent(0, Icon.RendererComponentType);
		builder.AddComponentParameter(1, "Icon", Icon);
		builder.AddComponentParameter(2, "CssClass", CssClass ?? "");
		builder.AddMultipleAttributes(3, AdditionalAttributes);
		builder.CloseComponent();
	}
}
