/*
 * Single-cell variant of the data view UI settings that also remembers the active tab.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using Havit.Blazor.Components.Web.Bootstrap;

namespace SollaRix.Server.WebUi.Domains.DataViews.UiSettings;

public class SingleCellDataViewUiSettings : BaseDataViewUiSettings
{
    private SingleCellDataViewTabs? _activeTab = null;
    /// <summary>
    /// The tab is exposed as its enum name string for storage, and the setter throws on a string
    /// Enum.Parse cannot map.
    /// </summary>
    public string? ActiveTab { get => _activeTab?.ToString(); set => _activeTab = value is null ? null : Enum.Parse<SingleCellDataViewTabs>(value); }

    public SingleCellDataViewUiSettings ToDefault()
    {
        return new SingleCellDataViewUiSettings { ChartsArea = ChartsArea.ToDefault() };
    }
}
