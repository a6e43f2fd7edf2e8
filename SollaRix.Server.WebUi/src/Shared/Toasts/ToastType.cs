/*
 * Eight toast styles; an unset value defaults to Primary, while ShowToast itself defaults to Info.
 */
namespace SollaRix.Server.WebUi.Shared.Toasts;

public enum ToastType
{
	Primary,
	Secondary,
	Success,
	Danger,
	Warning,
	Info,
	Light,
	Dark
}
