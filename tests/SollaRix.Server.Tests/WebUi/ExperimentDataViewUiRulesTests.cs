/*
 * Checks how DataViewUiSettingsHelper.ModifySettingsWithCurrentDataView brings a page's stored
 * chart settings in line with the view, and how CreateChartTitle builds a title. When the stored
 * TemplateAppliedOn equals the view's, entries for current charts keep the user's choices, new
 * charts get their defaults from the view, and entries for removed charts or series are dropped.
 * When the view's template is newer, the stored timestamp is updated, the global filter is cleared
 * and chart states return to the view's defaults.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.WebUi.Domains.DataViews.UiSettings;
using SollaRix.Server.WebUi.Domains.ScriptExecutions.Charts.Extensions;

namespace SollaRix.Server.Tests.WebUi;

/// <summary>
/// Rules of the experiment and data view screens that need no browser: how the stored chart
/// settings of a page follow the data view, and how a chart is titled.
/// </summary>
public class ExperimentDataViewUiRulesTests
{
    /// <summary>
    /// Builds a series. In these tests a null visibility shows up as visible, and a name, when
    /// given, is used instead of the y field name as the visibility key.
    /// </summary>
    private static ChartSeriesDto Series(string y, string x = "t", bool? visible = null, string? name = null) => new()
    {
        YField = new ChartSeriesDatabaseFieldDto { Name = y },
        XField = new ChartSeriesDatabaseFieldDto { Name = x },
        InitiallyVisible = visible,
        Name = name,
    };

    private static DataViewDto View(DateTimeOffset templateAppliedOn, params ChartSettingsDto[] charts) => new()
    {
        Id = Guid.NewGuid(),
        Type = DataViewTypeDto.SingleCell,
        Name = "Cell 1",
        Description = "",
        ResolvedSlots = [],
        Charts = charts,
        TemplateAppliedOn = templateAppliedOn,
    };

    [Fact]
    public void Stored_chart_settings_follow_the_data_view_and_keep_what_the_user_changed()
    {
        // Both the settings and the view carry the same TemplateAppliedOn, so the user's stored
        // choices should survive.
        var applied = DateTimeOffset.UtcNow;
        var kept = new ChartSettingsDto { Id = Guid.NewGuid(), Series = [Series("V12"), Series("I", visible: false)] };
        var added = new ChartSettingsDto { Id = Guid.NewGuid(), IsInitiallyCollapsed = true, Series = [Series("T", name: "Temperature")] };
        var removedId = Guid.NewGuid();
        var settings = new SingleCellDataViewUiSettings
        {
            TemplateAppliedOn = applied,
            ChartsArea = new DataViewPageChartsAreaUiSettings(),
        };
        settings.ChartsArea.Charts[kept.Id] = new ChartUiSettings2
        {
            ChartId = kept.Id,
            IsCollapsed = true,
            SeriesVisibility = { ["V12"] = false, ["gone"] = true },
        };
        // An entry for a chart the view no longer contains, which the update must remove.
        settings.ChartsArea.Charts[removedId] = new ChartUiSettings2 { ChartId = removedId };

        DataViewUiSettingsHelper.ModifySettingsWithCurrentDataView(View(applied, kept, added), settings);

        Assert.Equal(new[] { kept.Id, added.Id }.Order(), settings.ChartsArea.Charts.Keys.Order());
        var keptUi = settings.ChartsArea.Charts[kept.Id];
        Assert.True(keptUi.IsCollapsed);
        Assert.Equal(new Dictionary<string, bool> { ["V12"] = false, ["I"] = false }, keptUi.SeriesVisibility);
        var addedUi = settings.ChartsArea.Charts[added.Id];
        // A chart new to the settings takes IsInitiallyCollapsed true from the view.
        Assert.True(addedUi.IsCollapsed);
        Assert.Equal(new Dictionary<string, bool> { ["Temperature"] = true }, addedUi.SeriesVisibility);
    }

    [Fact]
    public void A_reapplied_template_drops_the_stored_filters_and_chart_states()
    {
        var chart = new ChartSettingsDto { Id = Guid.NewGuid(), IsInitiallyCollapsed = false, Series = [Series("V12")] };
        var settings = new SingleCellDataViewUiSettings
        {
            TemplateAppliedOn = DateTimeOffset.UtcNow.AddDays(-1),
            ChartsArea = new DataViewPageChartsAreaUiSettings { GlobalFilter = new ChartSettingsFilterDto(true, []) },
        };
        settings.ChartsArea.Charts[chart.Id] = new ChartUiSettings2 { ChartId = chart.Id, IsCollapsed = true, SeriesVisibility = { ["V12"] = false } };
        var view = View(DateTimeOffset.UtcNow, chart);
        view.InitialGlobalFilter = null;

        DataViewUiSettingsHelper.ModifySettingsWithCurrentDataView(view, settings);

        Assert.Equal(view.TemplateAppliedOn, settings.TemplateAppliedOn);
        Assert.Null(settings.ChartsArea.GlobalFilter);
        // The stored collapsed state and the hidden V12 give way to the chart's
        // IsInitiallyCollapsed false and a visible series.
        Assert.False(settings.ChartsArea.Charts[chart.Id].IsCollapsed);
        Assert.True(settings.ChartsArea.Charts[chart.Id].SeriesVisibility["V12"]);
    }

    [Fact]
    public void A_chart_is_titled_by_its_y_names_per_x_field()
    {
        var chart = new ChartSettingsDto
        {
            Series = [Series("A"), Series("B"), Series("A"), Series("C", x: "Depth")],
            AspectRatioOneToOne = true,
        };

        Assert.Equal("A | B vs. t, C vs. Depth - 1:1", chart.CreateChartTitle(View(default)));
    }
}
