/*
 * Persists UI settings in browser localStorage through JS interop, with one entry per data view
 * and settings type, plus one shared default entry per type. Each save also overwrites that type's
 * default with the given default value. A load falls back to the default when the view has no
 * entry. Any exception while loading is written to the console and yields null.
 */
using SollaRix.Server.WebUi.Utils;
using Microsoft.JSInterop;

namespace SollaRix.Server.WebUi.Domains.DataViews.UiSettings;

public class UiSettingsLocalStorageService(IJSRuntime jsRuntime) : IUiSettingsService
{
    public async Task SaveAsync<T>(Guid entityId, T settings, T settingsDefault) where T : class
    {
        ArgumentNullException.ThrowIfNull(settings);

        var key = GenerateSettingsKey(entityId, typeof(T));
        await jsRuntime.StoreInLocalStorageByKeyAsync(key, settings).ConfigureAwait(false);
        await jsRuntime.StoreInLocalStorageByKeyAsync(GenerateDefaultSettingsKey(typeof(T)), settingsDefault).ConfigureAwait(false);
    }

    public async Task<T?> LoadOrDefaultAsync<T>(Guid entityId) where T : class
    {
        var key = GenerateSettingsKey(entityId, typeof(T));

        try
        {
            var res = await jsRuntime.LoadFromLocalStorageByKeyAsync<T>(key).ConfigureAwait(false);
            return res ?? await jsRuntime.LoadFromLocalStorageByKeyAsync<T>(GenerateDefaultSettingsKey(typeof(T))).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            await Console.Out.WriteLineAsync($"UI Settings: could not parse localStorage value for '{key}': {ex.Message}").ConfigureAwait(false);
            return default;
        }
    }

    /// <summary>
    /// Only the type's short Name is used, giving keys such as
    /// dv/{id}/ui/MultiCellDataViewUiSettings.
    /// </summary>
    private static string GenerateSettingsKey(Guid dataViewId, Type settingsType) => $"dv/{dataViewId}/ui/{settingsType.Name}";

    private static string GenerateDefaultSettingsKey(Type settingsType) => $"dv/default/ui/{settingsType.Name}";
}
