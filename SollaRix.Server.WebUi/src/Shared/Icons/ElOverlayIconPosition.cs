/*
 * Five overlay icon placements, the four corners or centre; an unset value defaults to TopLeft.
 */
namespace SollaRix.Server.WebUi.Shared.Icons;

public enum ElOverlayIconPosition
{
	TopLeft,
	TopRight,
	BottomLeft,
	BottomRight,
	Center
}
