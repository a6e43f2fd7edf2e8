// Stand-in for Havit.Blazor: any element (ElementName) that opens and closes its dropdown.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Havit.Blazor.Components.Web.Bootstrap;

public class HxDropdownToggleElement : ComponentBase
{
	[CascadingParameter] public HxDropdown Dropdown { get; set; }

	[Parameter] public string ElementName { get; set; } = "span";
	[Parameter] public string CssClass { get; set; }
	[Parameter] public DropdownAutoClose AutoClose { get; set; } = DropdownAutoClose.True;
	[Parameter] public EventCallback OnShown { get; set; }
	[Parameter] public EventCallback OnHidden { get; set; }
	[Parameter] public RenderFragment ChildContent { get; set; }
	[Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> AdditionalAttributes { get; set; }

	protected override void OnInitialized() => Dropdown.ToggleElement = this;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, ElementName);
		builder.AddMultipleAttributes(1, AdditionalAttributes);
		builder.AddAttribute(2, "class", BootstrapCss.Combine("dropdown-toggle", CssClass));
		builder.AddAttribute(3, "onclick", EventCallback.Factory.Create(this, () => Dropdown.ToggleAsync()));
		builder.AddContent(4, ChildContent);
		builder.CloseElement();
	}
}
