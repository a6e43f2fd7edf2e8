/*
 * Per-chart UI state: an optional local filter, a collapsed flag and visibility flags keyed by
 * series name.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;

namespace SollaRix.Server.WebUi.Domains.DataViews.UiSettings;

public class ChartUiSettings2
{
    public Guid ChartId { get; set; }

#nullable enable
    public ChartSettingsFilterDto? LocalFilter { get; set; }
#nullable disable

    public bool IsCollapsed { get; set; }

    public Dictionary<string, bool> SeriesVisibility { get; set; } = new();
}
