/*
 * Renders a demo page that draws six differently styled series on one ElChart inside a container
 * 400 pixels high. Each series is a copy of a shared static template made with a record with
 * expression. The copies differ only in a Y formula that adds a constant offset to V12, in their
 * resolved style and in their display name. The data view supplies one resolved slot whose id
 * matches the template's SourceSlotId, and no static data source is passed. BuildRenderTree wraps
 * the chart in the sized div and passes CSS classes for its layout.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Domain.Systems.Contract;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Domains.DataViews.UiSettings;
using SollaRix.Server.WebUi.Domains.ScriptExecutions.Charts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.DesignDemo.ElChartDemos;

public class DemoPageElChartLineTypes : ComponentBase
{
    /// <summary>
    /// Shared base for every series: X is the database field t in seconds, labels show cycle and
    /// V12, and the source file name and slot id are set here once. Being static readonly, it is
    /// built once per type, and each with expression produces a new record and leaves it unchanged.
    /// Those copies are shallow, so they share this template's LabelFields list and field objects.
    /// </summary>
    private static readonly ChartSeriesDto LineTemplate
        = new ChartSeriesDto
        {
            YAxisId = "",
            YField = new ChartSeriesDatabaseFieldDto { Name = "V12", Unit = "V" },
            LabelFields =
            [
                new ChartSeriesLabelDto { Field = "cycle", Unit = "", Format = "", },
                new ChartSeriesLabelDto { Field = "V12", Unit = "", Format = "", },
            ],
            XAxisId = "",
            XField = new ChartSeriesDatabaseFieldDto { Name = "t", Unit = "s" },
            Style = DemoChartSettings.DefaultGray,
            ResolvedStyle = DemoChartSettings.ToResolved(DemoChartSettings.DefaultGray),
            SourceFileName = "Output.txt",
            SourceSlotId = "8bdd26a5-7b9d-4e4e-952e-372c93fa9971".ToGuidWithDefault(),
            ResolvedYName = "V12",
        };


    /// <summary>
    /// Each series replaces the template's database Y field with a formula field, so the six curves
    /// are V12 shifted by 1, 2, 3, 4, 5 and 7 volts and sit at different heights inside the 0 to 9
    /// Y range.
    /// </summary>
    private ChartSettingsDto _chartSettingsDto
        = new ChartSettingsDto
        {
            Id = "3e673460-5d7c-4804-8460-2fdc7086d555".ToGuidWithDefault(),
            Position = 0,
            AspectRatioOneToOne = false,
            ShowXZero = false,
            ShowYZero = false,
            Series =
            [
                LineTemplate with
                {
                    YField = new ChartSeriesFormulaFieldDto { Formula = "V12+1", Unit = "V" },
                    Style = DemoChartSettings.DefaultGray,
                    ResolvedStyle = DemoChartSettings.Red(DemoChartSettings.ToResolved(DemoChartSettings.DefaultGray))
                        with { LineType = ChartSeriesLineTypeDto.Solid },
                    ResolvedYName = "Red (line, automarker)",
                },
                LineTemplate with
                {
                    YField = new ChartSeriesFormulaFieldDto { Formula = "V12+2", Unit = "V" },
                    Style = DemoChartSettings.DefaultGray,
                    ResolvedStyle = DemoChartSettings.Red(DemoChartSettings.Dashed(DemoChartSettings.ToResolved(DemoChartSettings.DefaultGray), 1)) with
                    {
                        LineType = ChartSeriesLineTypeDto.DashedAll,
                    },
                    ResolvedYName = "Green (dashed, no marker)",
                },
                LineTemplate with
                {
                    YField = new ChartSeriesFormulaFieldDto { Formula = "V12+3", Unit = "V" },
                    Style = DemoChartSettings.DefaultGray,
                    ResolvedStyle = DemoChartSettings.Blue(DemoChartSettings.ToResolved(DemoChartSettings.DefaultGray))
                        with { LineType = ChartSeriesLineTypeDto.NoLine, },
                    ResolvedYName = "Blue (point)",
                },
                LineTemplate with
                {
                    YField = new ChartSeriesFormulaFieldDto { Formula = "V12+4", Unit = "V" },
                    Style = DemoChartSettings.DefaultGray,
                    ResolvedStyle = DemoChartSettings.Red(DemoChartSettings.Dashed(DemoChartSettings.ToResolved(DemoChartSettings.DefaultGray), 1))
                        with
                        {
                            // ResolvedStyle is built from the inside out: DefaultGray is resolved,
                            // passed through Dashed with 1 and then through Red. The trailing with
                            // is applied last, so LineType NoLine and the TimesMark marker
                            // override whatever those helpers set.
                            LineType = ChartSeriesLineTypeDto.NoLine,
                            MarkerType = ChartSeriesMarkerTypeDto.TimesMark,
                        },
                    ResolvedYName = "Violett (cross)",
                },
                LineTemplate with
                {
                    YField = new ChartSeriesFormulaFieldDto { Formula = "V12+5", Unit = "V" },
                    Style = DemoChartSettings.DefaultGray,
                    ResolvedStyle = DemoChartSettings.Red(DemoChartSettings.Dashed(DemoChartSettings.ToResolved(DemoChartSettings.DefaultGray), 1))
                        with
                        {
                            // Same chain as the previous series, ending in NoLine with a Circle
                            // marker.
                            LineType = ChartSeriesLineTypeDto.NoLine,
                            MarkerType = ChartSeriesMarkerTypeDto.Circle,
                        },
                    ResolvedYName = "Cyan (circle)",
                },
                LineTemplate with
                {
                    YField = new ChartSeriesFormulaFieldDto { Formula = "V12+7", Unit = "V" },
                    ResolvedYName = "Rocksteady (dash 2,3, point)",
                    Style = DemoChartSettings.DefaultGray,
                    ResolvedStyle = DemoChartSettings.Blue(DemoChartSettings.ToResolved(DemoChartSettings.DefaultGray))
                        with
                        {
                            // A dash array of 2 and 4 is set here together with NoLine and a
                            // Square marker, on top of the Blue-wrapped style.
                            LineType = ChartSeriesLineTypeDto.NoLine,
                            MarkerType = ChartSeriesMarkerTypeDto.Square,
                            LineTypeDashArray = [2, 4],
                        }
                }
            ],
            YAxes =
            [
                new ChartAxisDto
                {
                    // Decimal Y axis in volts with an initial range of 0 to 9, while the formula
                    // offsets run from 1 to 7.
                    ResolvedName = "Y",
                    Unit = "V",
                    DataType = "decimal",
                    Format = "V",
                    InitialVisibleRange = new ChartAxisVisibleRangeDto { From = "0", To = "9" }
                }
            ],
            XAxes =
            [
                new ChartAxisDto
                {
                    // Timespan X axis in seconds, initially showing -10000 to 1100000, so the view
                    // starts slightly below zero.
                    ResolvedName = "X",
                    Unit = "s",
                    DataType = "timespan",
                    Format = "s",
                    InitialVisibleRange = new ChartAxisVisibleRangeDto { From = "-10000", To = "1100000" }
                }
            ],
        };


    /// <summary>
    /// Single resolved slot whose SlotId equals the template's SourceSlotId and which holds a
    /// finished script execution. Because StaticDataSource is null below, this page defines no rows
    /// of its own.
    /// </summary>
    private DataViewDto _dataView
        = new DataViewDto
        {
            Id = Guid.Parse("40000000-0000-0000-0000-000000000000"),
            Description = "",
            Name = "",
            Type = DataViewTypeDto.User,
            Charts = [],
            Slots = [],
            ResolvedSlots =
            [
                new ResolvedDataViewSlotDto
                {
                    Name = "",
                    Outputs = [],
                    ResolvedSameColorCountForLineStroke = 0,
                    Style = null,
                    ResolvedStyle = null,
                    SlotId = "8bdd26a5-7b9d-4e4e-952e-372c93fa9971".ToGuidWithDefault(),
                    ScriptExecution = new ScriptExecutionDto
                    {
                        Id = Guid.Parse("1177d2c1-48d0-4c9e-aef3-466ca12f21bb"),
                        Attempt = 0,
                        State = ScriptExecutionState.Finished,
                        Experiment = null,
                        Channel = null,
                        TestCell = null,
                        Script = null,
                        RelativeExportPath = null
                    }
                }
            ]
        };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers 0 to 7 are fixed literals in call order, as Blazor's render-tree
        // diffing expects.
        builder.AddMarkupContent(0, "<h3>Line Types</h3>\n\n");
        builder.OpenElement(1, "div");
        // The fixed height gives the chart a definite container. The Bootstrap classes passed
        // below (h-100 with d-flex flex-column, and flex-grow-1) are the standard ones for filling
        // a parent's height and growing within a flex column.
        builder.AddAttribute(2, "style", "height: 400px");
        builder.OpenComponent<ElChart>(3);
        builder.AddComponentParameter(4, "CssClass", "h-100 d-flex flex-column");
        builder.AddComponentParameter(5, "CssClassChart", "flex-grow-1");
        // StaticDataSource is null here, unlike the other two demo pages, while the filter, area
        // and UI settings match theirs.
        builder.AddComponentParameter(6, "ViewModel", new ElChartViewModel
        {
            Chart = _chartSettingsDto,
            DataView = _dataView,
            StaticDataSource = null,
            MergedFilter = new ChartSettingsFilterDto(false, Array.Empty<ChartSeriesValueFilterDto>()),
            AreaUiSettings = new DataViewPageChartsAreaUiSettings { IsAutoscrollEnabled = false, IsZoomOnLoad = false },
            UiSettings = new ChartUiSettings2(),
        });
        builder.AddComponentParameter(7, "IsSelected", false);
        builder.CloseComponent();
        // The div is closed only after the component, which keeps the chart nested inside the
        // sized element.
        builder.CloseElement();
    }
}
