/*
 * Renders a demo page with a heading, a note and one ElChart whose X and Y axes are both
 * logarithmic. The chart is fed from a thousand in-memory lines generated when the field is
 * initialised. The series plots V12 against itself, so every point lies on the diagonal. As on the
 * other demo pages, the series, the resolved slot and the static source share one slot id, script
 * execution id and file name. BuildRenderTree packs the three fields into a new ElChartViewModel
 * on each render.
 */
using System.Globalization;
using System.Linq;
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

public class DemoPageElChartLog : ComponentBase
{
    /// <summary>
    /// X and Y both read the V12 field, so generated line i becomes the point (i², i²).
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
                new ChartSeriesDto
                {
                    YAxisId = "",
                    YField = new ChartSeriesDatabaseFieldDto { Name = "V12", Unit = "V" },
                    LabelFields =
                    [
                        new ChartSeriesLabelDto { Field = "cycle", Unit = "", Format = "", },
                    ],
                    XAxisId = "",
                    XField = new ChartSeriesDatabaseFieldDto { Name = "V12", Unit = "V" },
                    Style = DemoChartSettings.DefaultGray,
                    ResolvedStyle = DemoChartSettings.ToResolved(DemoChartSettings.DefaultGray),
                    SourceFileName = "Output.txt",
                    SourceSlotId = "8bdd26a5-7b9d-4e4e-952e-372c93fa9971".ToGuidWithDefault(),
                    ResolvedYName = "V12",
                }
            ],
            YAxes =
            [
                new ChartAxisDto
                {
                    // Log axis with an initial range of 1 to 1000, which keeps the lower bound
                    // positive as a logarithm needs. Since V12 is i squared, this window first
                    // covers i from 1 to 31: 31² is 961, while 32² is 1024 and falls outside it.
                    ResolvedName = "Y",
                    Unit = "V",
                    DataType = "decimal",
                    Format = "V",
                    Log = true,
                    InitialVisibleRange = new ChartAxisVisibleRangeDto { From = "1", To = "1000" }
                }
            ],
            XAxes =
            [
                new ChartAxisDto
                {
                    // Mirrors the Y axis, so both log scales open on the same 1 to 1000 window.
                    ResolvedName = "X",
                    Unit = "V",
                    DataType = "decimal",
                    Format = "V",
                    Log = true,
                    InitialVisibleRange = new ChartAxisVisibleRangeDto { From = "1", To = "1000" }
                }
            ],
        };


    /// <summary>
    /// Single resolved slot whose SlotId matches the series' SourceSlotId. Its finished script
    /// execution id is the same one the static source names.
    /// </summary>
    private DataViewDto _dataView
        = new DataViewDto
        {
            Id = Guid.Empty,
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
                        Id = Guid.Parse("48603da6-7432-4f74-ad80-256156702a43"),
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

    /// <summary>
    /// Generates lines for i from 1 to 1000, formatted with the invariant culture so the text does
    /// not depend on the server's culture. For i = 31 the line holds t = "31" and V12 = "961", and
    /// for i = 1000 it holds V12 = "1000000". ToList runs the query once, at field initialisation.
    /// </summary>
    private StaticDataSeriesInput _staticDataSource
        = new StaticDataSeriesInput
        {
            ScriptExecutionId = Guid.Parse("48603da6-7432-4f74-ad80-256156702a43"),
            FileName = "Output.txt",

            Lines = Enumerable
                .Range(1, 1000)
                .Select(i => new ScriptExecutionOutputLineDto
                {
                    Values = new Dictionary<string, string>
                        {
                            ["t"] = i.ToString(CultureInfo.InvariantCulture),
                            ["V12"] = (i * i).ToString(CultureInfo.InvariantCulture),
                        },
                    IsRecord = true,
                    LineNumber = i,
                })
                .ToList(),
        };

    /// <summary>
    /// Sequence numbers 0 to 4 are fixed literals in call order, as Blazor's render-tree diffing
    /// expects.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<h3>Logarithmic Axis EL-Chart</h3>\n\n");
        builder.AddMarkupContent(1, "<ul class=\"list-group\"><li class=\"list-group-item list-group-item-warning\">TODO wenn X und Y beide Log sind und mit einem Doppelklick gezoomt wird friert die Anwendung ein. Grund: Grow By reduziert min zu kleiner 0 ...</li></ul>\n\n");
        builder.OpenComponent<ElChart>(2);
        builder.AddComponentParameter(3, "ViewModel", new ElChartViewModel
        {
            Chart = _chartSettingsDto,
            DataView = _dataView,
            StaticDataSource = _staticDataSource,
            MergedFilter = new ChartSettingsFilterDto(false, Array.Empty<ChartSeriesValueFilterDto>()),
            AreaUiSettings = new DataViewPageChartsAreaUiSettings { IsAutoscrollEnabled = false, IsZoomOnLoad = false },
            UiSettings = new ChartUiSettings2(),
        });
        builder.AddComponentParameter(4, "IsSelected", false);
        builder.CloseComponent();
    }
}
