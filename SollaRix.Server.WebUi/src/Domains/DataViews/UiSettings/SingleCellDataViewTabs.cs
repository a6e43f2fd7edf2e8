namespace SollaRix.Server.WebUi.Domains.DataViews.UiSettings;

/// <summary>
/// The tab ids of the single cell data view page.
/// </summary>
public enum SingleCellDataViewTabs
{
    Charts,
    Logs,
    Data,
    Information,
}
