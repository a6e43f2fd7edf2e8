using Microsoft.JSInterop;

namespace SollaRix.Server.WebUi.Extensions;

public static class JsRuntimeScrollExtensions
{
	/// <summary>Scrolls the first element the CSS selector finds into view; nothing when none is found.</summary>
	public static ValueTask ScrollToAsync(this IJSRuntime jsRuntime, string selector)
		=> jsRuntime.InvokeVoidAsync("scrollToSelector", selector);
}
