/*
 * Multi-cell variant; ToDefault keeps only the charts area display settings and drops the id,
 * template time and filters.
 */
namespace SollaRix.Server.WebUi.Domains.DataViews.UiSettings;

public class MultiCellDataViewUiSettings : BaseDataViewUiSettings
{
    public MultiCellDataViewUiSettings ToDefault()
    {
        return new MultiCellDataViewUiSettings { ChartsArea = ChartsArea.ToDefault() };
    }
}
