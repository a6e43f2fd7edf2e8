/*
 * Bridges the framework NavigationManager to application listeners. The constructor registers one
 * location-changing handler that asks every registered listener in turn whether to cancel.
 * NavigateAsync performs in-app navigations. The listener set is shared state that AddListener,
 * RemoveListener and Dispose change.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;

namespace SollaRix.Server.WebUi.Shared.Navigations
{
	public class ElNavigationService : IElNavigationService, IDisposable
	{
		private readonly NavigationManager _navigationManager;
		/// <summary>
		/// Because this is a set, adding the same listener twice keeps one entry, and removing an
		/// absent listener does nothing.
		/// </summary>
		private readonly HashSet<INavigationEventListener> _listeners = [];

		public ElNavigationService(NavigationManager navigationManager)
		{
			_navigationManager = navigationManager;

			_navigationManager.RegisterLocationChangingHandler(OnLocationChangingAsync);
		}

		private async ValueTask OnLocationChangingAsync(LocationChangingContext context)
		{
			// Iterates a copy so listeners can add or remove themselves across the await. Each
			// listener gets its own context, and one cancel prevents navigation while the
			// remaining listeners are still asked.
			foreach (var listener in new List<INavigationEventListener>(_listeners))
			{
				var ctx = new ElNavigationContext();

				await listener.OnNavigationChangingAsync(ctx).ConfigureAwait(false);

				if (ctx.CancelNavigation)
				{
					context.PreventNavigation();
				}
			}
		}

		public Task NavigateAsync(string path)
		{
			// forceLoad false keeps routing client-side, and replace false adds a new history
			// entry.
			_navigationManager.NavigateTo(path, forceLoad: false, replace: false);

			return Task.CompletedTask;
		}

		public void AddListener(INavigationEventListener listener)
		{
			_listeners.Add(listener);
		}

		public void RemoveListener(INavigationEventListener listener)
		{
			_listeners.Remove(listener);
		}

		/// <inheritdoc />
		public void Dispose()
		{
			_listeners.Clear();
		}
	}
}
