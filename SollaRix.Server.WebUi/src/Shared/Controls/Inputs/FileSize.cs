/*
 * Two file size choices; an unset value defaults to Small, member zero.
 */
namespace SollaRix.Server.WebUi.Shared.Controls.Inputs;

public enum FileSize
{
	Small,
	Regular,
}
