/*
 * Stores one requested element id; the next ScrollIfNeededAsync call consumes it and calls the
 * JavaScript scrollToElement function with it.
 */
using Microsoft.JSInterop;

namespace SollaRix.Server.WebUi.Domains.Experiments;

public class ScrollToContentHelper
{
	private string _requestedScrollToElementId;

	public void RequestScrollTo(string elementId)
	{
		_requestedScrollToElementId = elementId;
	}

	public async Task ScrollIfNeededAsync(IJSRuntime jsRuntime)
	{
		if (_requestedScrollToElementId is null)
		{
			return;
		}
		var requestedScrollToElementId = _requestedScrollToElementId;
		// The field is cleared before the await, so each request triggers at most one scroll, even
		// if another call arrives while the first is still running.
		_requestedScrollToElementId = null;
		await jsRuntime.InvokeVoidAsync("scrollToElement", requestedScrollToElementId).ConfigureAwait(false);
	}
}
