/*
 * Gets an asynchronous callback with an ElNavigationContext while navigation is changing.
 */
namespace SollaRix.Server.WebUi.Shared.Navigations;

public interface INavigationEventListener
{
	Task OnNavigationChangingAsync(ElNavigationContext context);
}
