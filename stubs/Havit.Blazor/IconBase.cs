// Stand-in for Havit.Blazor: an icon names the component that draws it.
namespace Havit.Blazor.Components.Web;

public abstract class IconBase
{
	/// <summary>Component rendered by HxIcon; it gets the parameters Icon, CssClass and the additional attributes.</summary>
	public abstract Type RendererComponentType { get; }
}
