/*
 * Declares members for several icon components: a FontAwesomeIcon partial holding named icons from
 * "fa-wrench" to "fa-z", plus ControllerTypeIcon, ElIconRenderer and ElSeverityIcon, which only
 * declare Blazor parameters.
 */
using Havit.Blazor.Components.Web;
using Microsoft.AspNetCore.Components;
using SollaRix.Server.Domain.Common.Contract.Controllers;

namespace SollaRix.Server.WebUi.Shared.Icons
{
	public partial class FontAwesomeIcon : IconBase
	{
		public string Type { get; set; } = FaLight;
		/// <summary>
		/// Settable only inside FontAwesomeIcon; FontAwesomeIconRenderer maps it to an overlay
		/// position class.
		/// </summary>
		public ElOverlayIconPosition OverlayIconPosition { get; private set; } = ElOverlayIconPosition.Center;

		private static System.Type _render = typeof(FontAwesomeIconRenderer);

		/// <summary>
		/// Expression-bodied, so every read builds a new instance; changing one returned icon never
		/// alters what the next read returns.
		/// </summary>
		public static FontAwesomeIcon Wrench => new FontAwesomeIcon { Name = "fa-wrench" };
		public static FontAwesomeIcon XRay => new FontAwesomeIcon { Name = "fa-x-ray" };
		public static FontAwesomeIcon X => new FontAwesomeIcon { Name = "fa-x" };
		public static FontAwesomeIcon XmarkLarge => new FontAwesomeIcon { Name = "fa-xmark-large" };
		public static FontAwesomeIcon XmarkToSlot => new FontAwesomeIcon { Name = "fa-xmark-to-slot" };
		public static FontAwesomeIcon Xmark => new FontAwesomeIcon { Name = "fa-xmark" };
		public static FontAwesomeIcon XmarksLines => new FontAwesomeIcon { Name = "fa-xmarks-lines" };
		public static FontAwesomeIcon Y => new FontAwesomeIcon { Name = "fa-y" };
		public static FontAwesomeIcon YenSign => new FontAwesomeIcon { Name = "fa-yen-sign" };
		public static FontAwesomeIcon YinYang => new FontAwesomeIcon { Name = "fa-yin-yang" };
		public static FontAwesomeIcon Z => new FontAwesomeIcon { Name = "fa-z" };
	}

	public partial class ControllerTypeIcon : ComponentBase
	{
		/// <summary>
		/// Required yet nullable, so callers must set it even if only to null.
		/// </summary>
		[Parameter]
		public required TesterTypeDto? ControllerType { get; set; }
		[Parameter]
		public string CssClass { get; set; }
	}

	// Renderer, stejný princip jako FontAwesomeIconRenderer
	public partial class ElIconRenderer : ComponentBase
	{
		[Parameter]
		public required ElIcon Icon { get; set; }

		[Parameter]
		public string CssClass { get; set; } = "";

		/// <summary>
		/// CaptureUnmatchedValues gathers any attributes not matching a declared parameter into
		/// this dictionary.
		/// </summary>
		[Parameter(CaptureUnmatchedValues = true)]
		public Dictionary<string, object>? AdditionalAttributes { get; set; }
	}

	public partial class ElSeverityIcon : ComponentBase
	{
		[Parameter]
		public string CssClass { get; set; }
		[Parameter]
		public string Severity { get; set; }
		/// <summary>
		/// Markup nested inside the component tag is passed in here.
		/// </summary>
		[Parameter]
		public RenderFragment ChildContent { get; set; }
	}
}
