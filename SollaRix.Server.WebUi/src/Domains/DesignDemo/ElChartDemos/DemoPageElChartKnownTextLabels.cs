/*
 * Renders a demo page with a heading and a single ElChart that plots one text-valued field against
 * another. The rows come from four hard-coded output lines rather than stored results. Three
 * instance fields hold the chart settings, a data view with one resolved slot, and the static
 * lines, and BuildRenderTree packs all three into a new ElChartViewModel on every render. The
 * series, the slot and the static source repeat the same slot id, script execution id and file
 * name, so these values have to be changed together.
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

public class DemoPageElChartKnownTextLabels : ComponentBase
{
    /// <summary>
    /// One series with text axes on both sides: X takes each line's "con" value and Y its "type"
    /// value, so the four lines give the points (Rest, OCV), (1vsR, OCV), (Rest, PEIS) and (1vsR,
    /// PEIS).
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
                    // SourceFileName and SourceSlotId below repeat the static source's FileName
                    // and the SlotId of the data view's resolved slot.
                    YAxisId = "",
                    YField = new ChartSeriesDatabaseFieldDto { Name = "type", Unit = "" },
                    LabelFields =
                    [
                        new ChartSeriesLabelDto { Field = "cycle", Unit = "", Format = "", }
                    ],
                    XAxisId = "",
                    XField = new ChartSeriesDatabaseFieldDto { Name = "con", Unit = "" },
                    Style = DemoChartSettings.DefaultGray,
                    ResolvedStyle = DemoChartSettings.ToResolved(DemoChartSettings.DefaultGray),
                    SourceFileName = "Output.txt",
                    SourceSlotId = "8bdd26a5-7b9d-4e4e-952e-372c93fa9971".ToGuidWithDefault(),
                    ResolvedYName = "type",
                }
            ],
            YAxes =
            [
                new ChartAxisDto
                {
                    // The axis is declared as text, yet its initial visible range is written as
                    // the numeric strings 0 to 8, while the data has only the two Y values OCV and
                    // PEIS.
                    ResolvedName = "Y",
                    Unit = "",
                    DataType = "text",
                    Format = "",
                    InitialVisibleRange = new ChartAxisVisibleRangeDto { From = "0", To = "8" }
                }
            ],
            XAxes =
            [
                new ChartAxisDto
                {
                    // Same shape as the Y axis, with a range of 0 to 6 for the two X values Rest
                    // and 1vsR.
                    ResolvedName = "X",
                    Unit = "",
                    DataType = "text",
                    Format = "",
                    InitialVisibleRange = new ChartAxisVisibleRangeDto { From = "0", To = "6" }
                }
            ],
        };


    /// <summary>
    /// Minimal data view with everything empty or null except one resolved slot. That slot's SlotId
    /// equals the series' SourceSlotId, and its finished script execution carries the id the static
    /// data source also uses.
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
    /// Supplies the chart's rows directly: ScriptExecutionId and FileName equal the slot's
    /// execution id and the series' SourceFileName, and each line's Values dictionary has the "con"
    /// and "type" keys the series reads.
    /// </summary>
    private StaticDataSeriesInput _staticDataSource
        = new StaticDataSeriesInput
        {
            ScriptExecutionId = Guid.Parse("48603da6-7432-4f74-ad80-256156702a43"),
            FileName = "Output.txt",
            Lines =
            [
                new ScriptExecutionOutputLineDto
                {
                    // LineNumber runs from 0 to 3 in list order, and every line is marked
                    // IsRecord.
                    Values = new Dictionary<string, string> { ["con"] = "Rest", ["type"] = "OCV" },
                    IsRecord = true,
                    LineNumber = 0,
                },
                new ScriptExecutionOutputLineDto
                {
                    Values = new Dictionary<string, string> { ["con"] = "1vsR", ["type"] = "OCV" },
                    IsRecord = true,
                    LineNumber = 1,
                },
                new ScriptExecutionOutputLineDto
                {
                    Values = new Dictionary<string, string> { ["con"] = "Rest", ["type"] = "PEIS" },
                    IsRecord = true,
                    LineNumber = 2,
                },
                new ScriptExecutionOutputLineDto
                {
                    Values = new Dictionary<string, string> { ["con"] = "1vsR", ["type"] = "PEIS" },
                    IsRecord = true,
                    LineNumber = 3,
                },
            ]
        };

    /// <summary>
    /// Sequence numbers 0 to 3 are fixed literals in call order, as Blazor's render-tree diffing
    /// expects the same number at each call site on every render.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<h3>Known Text Values EL-Chart</h3>\n\n");
        builder.OpenComponent<ElChart>(1);
        // The filter is switched off with no value filters, and autoscroll and zoom-on-load are
        // disabled.
        builder.AddComponentParameter(2, "ViewModel", new ElChartViewModel
        {
            Chart = _chartSettingsDto,
            DataView = _dataView,
            StaticDataSource = _staticDataSource,
            MergedFilter = new ChartSettingsFilterDto(false, Array.Empty<ChartSeriesValueFilterDto>()),
            AreaUiSettings = new DataViewPageChartsAreaUiSettings { IsAutoscrollEnabled = false, IsZoomOnLoad = false },
            UiSettings = new ChartUiSettings2(),
        });
        builder.AddComponentParameter(3, "IsSelected", false);
        builder.CloseComponent();
    }
}
