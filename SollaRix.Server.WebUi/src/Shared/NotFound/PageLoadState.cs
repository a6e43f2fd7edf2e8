/*
 * Three page load states; an unset value defaults to IsLoading, member zero.
 */
namespace SollaRix.Server.WebUi.Shared.NotFound;

public enum PageLoadState
{
	IsLoading,
	NotFound,
	Loaded
}
