/*
 * Fullscreen thresholds for hosted modals, ordered from None through widening breakpoints to
 * Always.
 */
namespace SollaRix.Server.WebUi.Shared.Dialogs.Hosted;

public enum HostedModalFullscreenBelow
{
	None,
	SmDown,
	MdDown,
	LgDown,
	XlDown,
	XxlDown,
	Always,
}
