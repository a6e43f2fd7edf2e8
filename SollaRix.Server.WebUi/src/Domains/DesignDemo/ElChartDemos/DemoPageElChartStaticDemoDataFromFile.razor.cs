/*
 * Builds a chart demo whose points come from a server file instead of inline lines. The chart
 * plots V12 against t, and its series names slot 8bdd26a5 and file Output.txt. The data view's
 * only resolved slot links that slot to script execution 58603da6. OnInitializedAsync then creates
 * a static source with the same execution Id and file name, plus a download URL. These Ids and the
 * file name must match across the three objects, or the series finds no data.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.WebUi.Domains.ScriptExecutions.Charts;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.DesignDemo.ElChartDemos;

using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Domains.DataViews.UiSettings;
using SollaRix.Server.WebUi.Settings;

public partial class DemoPageElChartStaticDemoDataFromFile 
{
    /// <summary>
    /// Same series and slot layout as the events demo, but the data comes from a downloaded file
    /// rather than inline lines.
    /// </summary>
    ChartSettingsDto _chartSettingsDto = new()
    {
        Id = "3e673460-5d7c-4804-8460-2fdc7086d555".ToGuidWithDefault(),
        Position = 0,
        AspectRatioOneToOne = false,
        ShowXZero = false,
        ShowYZero = false,
        Series =
        [
            new ChartSeriesDto()
            {
                // Both axis ids are left empty, so the series falls back to the single Y axis and
                // single X axis defined in YAxes and XAxes.
                YAxisId = "",
                YField = new ChartSeriesDatabaseFieldDto()
                {
                    Name = "V12",
                    Unit = "V"
                },
                LabelFields =
                [
                    new ChartSeriesLabelDto()
                    {
                        // The cycle label has no unit or format, so its value is shown as it
                        // stands.
                        Field = "cycle",
                        Unit = "",
                        Format = ""
                    }
                ],
                XAxisId = "",
                XField = new ChartSeriesDatabaseFieldDto()
                {
                    Name = "t",
                    Unit = "s"
                },
                Style = DemoChartSettings.DefaultGray,
                ResolvedStyle = DemoChartSettings.ToResolved(DemoChartSettings.DefaultGray),
                SourceFileName = "Output.txt",
                SourceSlotId = "8bdd26a5-7b9d-4e4e-952e-372c93fa9971".ToGuidWithDefault(),
                ResolvedYName = "V12",
            }
        ],
        YAxes =
        [
            new ChartAxisDto()
            {
                // The Y range is narrowed to 0 to 4.5 V to fit the large data file.
                ResolvedName = "Y",
                Unit = "V",
                DataType = "decimal",
                Format = "V",
                InitialVisibleRange = new ChartAxisVisibleRangeDto
                {
                    From = "0",
                    To = "4.5"
                }
            }
        ],
        XAxes =
        [
            new ChartAxisDto()
            {
                // The visible X range runs to 1500000 s so the long recording is shown from the
                // start.
                ResolvedName = "X",
                Unit = "s",
                DataType = "timespan",
                Format = "s",
                InitialVisibleRange = new ChartAxisVisibleRangeDto()
                {
                    From = "0",
                    To = "1500000"
                }
            }
        ]
    };

    /// <summary>
    /// The data view is not used for display; it only resolves a slot. Its execution Id differs
    /// from the one the events demo uses, so it has to be changed together with ScriptExecutionId
    /// in OnInitializedAsync.
    /// </summary>
    private DataViewDto _dataView = new()
    {
        Id = Guid.Empty,
        Description = "",
        Name = "",
        Type = DataViewTypeDto.OnlineControl,
        Charts = Array.Empty<ChartSettingsDto>(),
        Slots = Array.Empty<DataViewSlotDto>(),
        ResolvedSlots =
        [
            new ResolvedDataViewSlotDto()
            {
                // The slot has no outputs and no style of its own. Colour comes from the style and
                // resolved style set on the series.
                Name = "",
                Outputs = Array.Empty<ChartSourceFileDto>(),
                ResolvedSameColorCountForLineStroke = 0,
                Style = null,
                ResolvedStyle = null,
                SlotId = "8bdd26a5-7b9d-4e4e-952e-372c93fa9971".ToGuidWithDefault(),
                ScriptExecution = new ScriptExecutionDto()
                {
                    Id = Guid.Parse("58603da6-7432-4f74-ad80-256156702a43"),
                    Attempt = 0,
                    State = Domain.Common.Contract.ScriptExecutions.ScriptExecutionState.Finished,
                    Experiment = null,
                    Channel = null,
                    TestCell = null,
                    Script = null,
                    RelativeExportPath = null
                },
            }
        ]
    };

    /// <summary>
    /// Null until OnInitializedAsync runs; the page shows "Loading..." meanwhile.
    /// </summary>
    private StaticDataSeriesInput? _staticDataSource;

    /// <summary>
    /// Creates the source once, when the component initializes. It fills no lines itself; the chart
    /// gets points only from DownloadUrl. FileName must equal the series' SourceFileName, and
    /// ScriptExecutionId must equal the slot's execution Id.
    /// </summary>
    protected override Task OnInitializedAsync()
    {
        // Lines start empty; the chart is handed DownloadUrl to load the large file from the
        // server.
        _staticDataSource = new StaticDataSeriesInput()
        {
            Lines = new List<ScriptExecutionOutputLineDto>(),
            FileName = "Output.txt",
            ScriptExecutionId = Guid.Parse("58603da6-7432-4f74-ad80-256156702a43"),
            DownloadUrl = AppSettings.ToFullServerUrl("/demos/elchart/data/Big-Output.txt"),
        };
        
        // All the work above is synchronous, so the base implementation supplies the returned
        // task.
        return base.OnInitializedAsync();
    }
}
