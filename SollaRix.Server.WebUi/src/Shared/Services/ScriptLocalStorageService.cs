/*
 * Removes the autosaved copies of scripts from browser local storage, with one JS interop call per
 * id, each awaited before the next; an empty sequence makes no call.
 */
using SollaRix.Server.WebUi.Utils;
using Microsoft.JSInterop;

namespace SollaRix.Server.WebUi.Shared.Services;

/// <summary>Local-storage autosaves of the script editors, kept under StoragePrefix/scriptId.</summary>
public class ScriptLocalStorageService
{
	private readonly IJSRuntime _jsRuntime;

	public ScriptLocalStorageService(IJSRuntime jsRuntime)
	{
		_jsRuntime = jsRuntime;
	}

	public string[] StoragePrefix { get; } = ["script", "autosave"];

	public async Task DeleteFromLocalStorageAsync(IEnumerable<Guid> scriptIds)
	{
		// The key is the prefix joined with the id, for example "script/autosave/" followed by the
		// Guid in its default hyphenated form.
		foreach (var id in scriptIds)
			await _jsRuntime.RemoveFromLocalStorageByKeyAsync(string.Join("/", [.. StoragePrefix, id.ToString()])).ConfigureAwait(false);
	}
}
