/*
 * Renders a FontAwesomeIcon, defaulting to the SquareQuestion icon, and composes the CSS class
 * list for its overlay.
 */
using Havit.Blazor.Components.Web;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Shared.Icons
{
	public partial class FontAwesomeIconRenderer : ComponentBase
	{
		[Parameter]
		public FontAwesomeIcon Icon { get; set; } = FontAwesomeIcon.SquareQuestion;
		[Parameter]
		public string CssClass { get; set; } = "";
		[Parameter(CaptureUnmatchedValues = true)]
		public Dictionary<string, object>? AdditionalAttributes { get; set; }


		/// <summary>
		/// Joins the base overlay class, the icon's overlay class and a position class with spaces;
		/// e.g. TopLeft with overlay "a" gives "el-overlay-icon-overlay a el-overlay-top-left".
		/// </summary>
		private string GetOverlayCssClass()
		{
			List<string> overlays = new List<string>() { "el-overlay-icon-overlay" };
			overlays.Add(Icon.CssOverlayIcon);

			// Enum values without their own arm fall back to top-right.
			overlays.Add(Icon.OverlayIconPosition switch
			{
				ElOverlayIconPosition.TopLeft => "el-overlay-top-left",
				ElOverlayIconPosition.TopRight => "el-overlay-top-right",
				ElOverlayIconPosition.BottomLeft => "el-overlay-bottom-left",
				ElOverlayIconPosition.BottomRight => "el-overlay-bottom-right",
				ElOverlayIconPosition.Center => "el-overlay-center",
				_ => "el-overlay-top-right"
			});


			return String.Join(" ", overlays);
		}
	}
}
