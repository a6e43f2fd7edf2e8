using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Extensions;

public static class EventCallbackExtensions
{
	/// <summary>Invokes the callback when a parent bound it; a failing handler is logged, not thrown into the input.</summary>
	public static async Task InvokeSafeAsync<T>(this EventCallback<T> callback, T value, ILogger? logger = null)
	{
		if (!callback.HasDelegate)
			return;
		try
		{
			await callback.InvokeAsync(value).ConfigureAwait(false);
		}
		catch (Exception e)
		{
			logger?.LogError(e, "Value changed handler failed");
		}
	}
}
