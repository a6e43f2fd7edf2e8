using Havit.Blazor.Components.Web;

namespace SollaRix.Server.WebUi.Shared.Icons;

/// <summary>An icon drawn from an image file by ElIconRenderer.</summary>
public class ElIcon : IconBase
{
	public required string ImgFile { get; init; }

	public override Type RendererComponentType => typeof(ElIconRenderer);
}
