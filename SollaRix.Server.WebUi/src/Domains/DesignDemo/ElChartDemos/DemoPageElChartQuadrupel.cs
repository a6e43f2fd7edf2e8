/*
 * Renders a row of four ElCharts side by side, each built from the same chart setting. That
 * setting has three series of one slot plotted against t: V12 in the default gray, V1R dashed 5/5
 * and hidden at first, and V2R dashed 10/10/3/3. No static data lines are supplied, so each chart
 * gets only the chart setting and a data view whose single resolved slot names a finished script
 * execution. A small style block removes horizontal padding from the columns and gives each a
 * minimum height of 300px.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Common.Contract.References.Dtos;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Domain.Measurements.Contract.ScriptExecutions;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Domains.DataViews.UiSettings;
using SollaRix.Server.WebUi.Domains.ScriptExecutions.Charts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.DesignDemo.ElChartDemos;

public class DemoPageElChartQuadrupel : ComponentBase
{
    /// <summary>
    /// All three series share XField t, SourceFileName "Output.txt" and SourceSlotId. They differ
    /// only in YField, initial visibility and dash pattern.
    /// </summary>
    private ChartSettingsDto _chartSettingsDto = new()
    {
        Id = "3e673460-5d7c-4804-8460-2fdc7086d555".ToGuidWithDefault(),
        Position = 0,
        AspectRatioOneToOne = false,
        ShowXZero = false,
        ShowYZero = false,
        Series = new ChartSeriesDto[]
        {
            new()
            {
                YAxisId = "",
                YField = new ChartSeriesDatabaseFieldDto
                {
                    Name = "V12",
                    Unit = "V"
                },
                LabelFields =
                [
                    new ChartSeriesLabelDto
                    {
                        Field = "cycle",
                        Unit = "",
                        Format = ""
                    }
                ],
                XAxisId = "",
                XField = new ChartSeriesDatabaseFieldDto
                {
                    Name = "t",
                    Unit = "s"
                },
                Style = DemoChartSettings.DefaultGray,
                ResolvedStyle = DemoChartSettings.ToResolved(DemoChartSettings.DefaultGray),
                SourceFileName = "Output.txt",
                SourceSlotId = "8bdd26a5-7b9d-4e4e-952e-372c93fa9971".ToGuidWithDefault(),
                ResolvedYName = "V12",
            },
            new()
            {
                YAxisId = "",
                YField = new ChartSeriesDatabaseFieldDto
                {
                    Name = "V1R",
                    Unit = "V"
                },
                LabelFields =
                [
                    new ChartSeriesLabelDto
                    {
                        // V1R is the only series marked not initially visible. Its resolved style
                        // comes from a record with-expression: a copy of the default gray resolved
                        // style in which only LineTypeDashArray changes, to 5 on, 5 off.
                        Field = "cycle",
                        Unit = "",
                        Format = ""
                    }
                ],
                XAxisId = "",
                XField = new ChartSeriesDatabaseFieldDto
                {
                    Name = "t",
                    Unit = "s"
                },
                InitiallyVisible = false,
                
                SourceFileName = "Output.txt",
                SourceSlotId = "8bdd26a5-7b9d-4e4e-952e-372c93fa9971".ToGuidWithDefault(),
                ResolvedYName = "V1R",
                Style = DemoChartSettings.DefaultGray,
                ResolvedStyle = DemoChartSettings.ToResolved(DemoChartSettings.DefaultGray) with { LineTypeDashArray = [5, 5]},
            },
            new()
            {
                YAxisId = "",
                YField = new ChartSeriesDatabaseFieldDto
                {
                    Name = "V2R",
                    Unit = "V"
                },
                LabelFields =
                [
                    new ChartSeriesLabelDto
                    {
                        // V2R is visible at first and uses the same with-expression copy, here
                        // with a four-step dash pattern of 10, 10, 3, 3.
                        Field = "cycle",
                        Unit = "",
                        Format = ""
                    }
                ],
                XAxisId = "",
                XField = new ChartSeriesDatabaseFieldDto
                {
                    Name = "t",
                    Unit = "s"
                },
                InitiallyVisible = true,
                
                SourceFileName = "Output.txt",
                SourceSlotId = "8bdd26a5-7b9d-4e4e-952e-372c93fa9971".ToGuidWithDefault(),
                ResolvedYName = "V2R",
                Style = DemoChartSettings.DefaultGray,
                ResolvedStyle = DemoChartSettings.ToResolved(DemoChartSettings.DefaultGray) with { LineTypeDashArray = [10, 10, 3, 3]},
            },
        },
        YAxes = new ChartAxisDto[]
        {
            new()
            {
                // Decimal Y axis that opens on the window -4.5 to 2.3 V, given as strings.
                ResolvedName = "Y",
                Unit = "V",
                DataType = "decimal",
                Format = "V",
                InitialVisibleRange = new ChartAxisVisibleRangeDto
                {
                    From = "-4.5",
                    To = "2.3",
                }
            },
        },
        XAxes = new ChartAxisDto[]
        {
            new()
            {
                // Timespan X axis in seconds whose initial window runs from -10000 to 1100000,
                // also given as strings.
                ResolvedName = "X",
                Unit = "s",
                DataType = "timespan",
                Format = "s",
                InitialVisibleRange = new ChartAxisVisibleRangeDto
                {
                    From = "-10000",
                    To = "1100000",
                }
            },
        },
    };
    
    /// <summary>
    /// Same layout as a single-slot data view. The resolved slot's SlotId matches every series'
    /// SourceSlotId, and its finished script execution carries its own id.
    /// </summary>
    private DataViewDto _dataView = new()
    {
        Id = Guid.Empty,
        Description = "",
        Name = "",
        Type = DataViewTypeDto.Reserved,
        Charts = Array.Empty<ChartSettingsDto>(),
        Slots = Array.Empty<DataViewSlotDto>(),
        ResolvedSlots = new ResolvedDataViewSlotDto[]
        {
            new()
            {
                Name = "",
                Outputs = Array.Empty<ChartSourceFileDto>(),
                ResolvedSameColorCountForLineStroke = 0,
                Style = null,
                ResolvedStyle = null,
                SlotId = "8bdd26a5-7b9d-4e4e-952e-372c93fa9971".ToGuidWithDefault(),
                ScriptExecution = new ScriptExecutionDto
                {
                    Id = Guid.Parse(
                        "1177d2c1-48d0-4c9e-aef3-466ca12f21bb"),
                    Attempt = 0,
                    State = ScriptExecutionState.Finished,
                    Experiment = null,
                    Channel = null,
                    TestCell = null,
                    Script = null,
                    RelativeExportPath = null,
                },
            },
        },
    };

    /// <summary>
    /// Emits a heading, a style block, and a "row tight-row" div. Inside the div are four "col-3"
    /// divs, each wrapping one ElChart, so the style rules apply only to these columns.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<h3>Quadrupel</h3>\n\n");
        builder.AddMarkupContent(1, "<style>\n\t.tight-row .col-3 {\n\t\tpadding-right: 0 !important;\n\t\tpadding-left: 0 !important;\n\t\tmin-height: 300px;\n\t}\n</style>\n\n");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "row tight-row");
        // Every pass reuses sequence numbers 4 to 11. Blazor ties a sequence number to a position
        // in the code, not to a loop count, so the numbers stay constant rather than growing with
        // column.
        for (var column = 0; column < 4; column++)
        {
            // Whitespace goes only between columns, never before the first one, so four charts get
            // three separators.
            if (column > 0)
            {
                builder.AddMarkupContent(4, "\n\t");
            }

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "col-3");
            builder.OpenComponent<ElChart>(7);
            // Passes flex classes to ElChart: a full-height flex column for the component and
            // flex-grow-1 for the chart part.
            builder.AddComponentParameter(8, "CssClass", "d-flex flex-column h-100");
            builder.AddComponentParameter(9, "CssClassChart", "flex-grow-1");
            // CreateViewModel runs once per column, producing four separate view model objects.
            // All four still share the same _chartSettingsDto and _dataView instances.
            builder.AddComponentParameter(10, "ViewModel", CreateViewModel());
            builder.AddComponentParameter(11, "IsSelected", false);
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// StaticDataSource is null here, so no output lines go to the chart. The filter is empty,
    /// autoscroll and zoom-on-load are off, and UiSettings is a default ChartUiSettings2.
    /// </summary>
    private ElChartViewModel CreateViewModel()
    {
        return new ElChartViewModel
        {
            Chart = _chartSettingsDto,
            DataView = _dataView,
            StaticDataSource = null,
            MergedFilter = new ChartSettingsFilterDto(false, Array.Empty<ChartSeriesValueFilterDto>()),
            AreaUiSettings = new DataViewPageChartsAreaUiSettings
            {
                IsAutoscrollEnabled = false,
                IsZoomOnLoad = false
            },
            UiSettings = new ChartUiSettings2()
        };
    }
}
