namespace SollaRix.Server.WebUi.Domains.DataViews.UiSettings;

/// <summary>
/// Keeps the view settings of a page per entity, with a shared default for entities that have none yet.
/// </summary>
public interface IUiSettingsService
{
    Task SaveAsync<T>(Guid entityId, T settings, T settingsDefault) where T : class;

    Task<T?> LoadOrDefaultAsync<T>(Guid entityId) where T : class;
}
