using SollaRix.Server.WebUi.Utils;
using Microsoft.JSInterop;

namespace SollaRix.Server.WebUi.Shared.StateStorages;

/// <summary>Makes the browser-local stores of UI state (collapsed sections, autosaves), keyed prefix/key joined by "/".</summary>
public class WebStateStorageFactory
{
	private readonly IJSRuntime _jsRuntime;

	public WebStateStorageFactory(IJSRuntime jsRuntime)
	{
		_jsRuntime = jsRuntime;
	}

	public WebStateStorage<T> Create<T>(string[] prefix, object[] key)
		=> new(_jsRuntime, string.Join("/", prefix.Concat(key.Select(k => k?.ToString() ?? ""))));
}

/// <summary>One value in the browser's local storage; default while nothing is stored.</summary>
public class WebStateStorage<T>
{
	private readonly IJSRuntime _jsRuntime;

	public WebStateStorage(IJSRuntime jsRuntime, string key)
	{
		_jsRuntime = jsRuntime;
		Key = key;
	}

	public string Key { get; }

	public async Task<T?> GetValueAsync() => await _jsRuntime.LoadFromLocalStorageByKeyAsync<T>(Key).ConfigureAwait(false);

	/// <summary>A null value removes the entry; store is false while a value is only kept in memory by the caller.</summary>
	public async Task SetValueAsync(T? value, bool store = true)
	{
		if (!store) return;
		if (value is null)
			await _jsRuntime.RemoveFromLocalStorageByKeyAsync(Key).ConfigureAwait(false);
		else
			await _jsRuntime.StoreInLocalStorageByKeyAsync(Key, value).ConfigureAwait(false);
	}

	public async Task RemoveAsync() => await _jsRuntime.RemoveFromLocalStorageByKeyAsync(Key).ConfigureAwait(false);
}
