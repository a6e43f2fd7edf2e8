/*
 * Four hosted modal size choices; an unset value defaults to Default.
 */
namespace SollaRix.Server.WebUi.Shared.Dialogs.Hosted;

public enum HostedModalSize
{
	Default,
	Small,
	Large,
	ExtraLarge
}
