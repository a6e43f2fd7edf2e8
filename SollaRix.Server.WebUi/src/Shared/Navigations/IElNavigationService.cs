/*
 * Navigates to a path, and adds or removes navigation event listeners.
 */
namespace SollaRix.Server.WebUi.Shared.Navigations;

public interface IElNavigationService
{
	Task NavigateAsync(string path);

	void AddListener(INavigationEventListener listener);

	void RemoveListener(INavigationEventListener listener);
}
