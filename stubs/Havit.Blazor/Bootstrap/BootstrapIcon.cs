// Stand-in for Havit.Blazor: Bootstrap icons by name (only those the UIs use), drawn as <i class="bi bi-NAME">.
using Microsoft.AspNetCore.Components;

namespace Havit.Blazor.Components.Web.Bootstrap;

public class BootstrapIcon : IconBase
{
	public BootstrapIcon(string name) => Name = name;

	public string Name { get; }

	public override Type RendererComponentType => typeof(BootstrapIconRenderer);

	public static BootstrapIcon ArrowClockwise => new("arrow-clockwise");
	public static BootstrapIcon ArrowReturnRight => new("arrow-return-right");
	public static BootstrapIcon CheckCircleFill => new("check-circle-fill");
	public static BootstrapIcon ExclamationTriangle => new("exclamation-triangle");
	public static BootstrapIcon ExclamationTriangleFill => new("exclamation-triangle-fill");
	public static BootstrapIcon Trash => new("trash");
}
