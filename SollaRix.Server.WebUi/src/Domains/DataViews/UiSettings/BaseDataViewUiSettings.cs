/*
 * Per-data-view UI state: the charts area, plus the template timestamp it was last reconciled
 * against.
 */
namespace SollaRix.Server.WebUi.Domains.DataViews.UiSettings;

public class BaseDataViewUiSettings
{
    public Guid DataViewId { get; set; }

    public required DataViewPageChartsAreaUiSettings ChartsArea { get; set; }

    public DateTimeOffset TemplateAppliedOn { get; set; }
}
