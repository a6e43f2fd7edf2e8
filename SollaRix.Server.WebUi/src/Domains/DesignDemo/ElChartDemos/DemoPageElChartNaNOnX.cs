/*
 * Renders one ElChart from in-memory data. The chart has one series that plots field V12 in volts
 * against field t in seconds. The data view has one resolved slot holding a finished script
 * execution, and a fixed list of output lines includes one t value that is not a number.
 * BuildRenderTree wraps these three fields in a new ElChartViewModel each time it runs, with an
 * empty merged filter and with autoscroll and zoom-on-load turned off.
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

public class DemoPageElChartNaNOnX : ComponentBase
{
    /// <summary>
    /// The series finds its data through SourceFileName "Output.txt" and SourceSlotId. These match
    /// the static source's FileName and the SlotId of the resolved slot in _dataView.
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
        },
        YAxes = new ChartAxisDto[]
        {
            new()
            {
                // Decimal Y axis that opens on 0 to 12 V. Every V12 value in the static lines (9,
                // 10, 10.3, 11) lies inside this window.
                ResolvedName = "Y",
                Unit = "V",
                DataType = "decimal",
                Format = "V",
                InitialVisibleRange = new ChartAxisVisibleRangeDto
                {
                    From = "0",
                    To = "12",
                }
            },
        },
        XAxes = new ChartAxisDto[]
        {
            new()
            {
                // X axis typed as timespan in seconds, opening on 0 to 10 s. The numeric t values
                // 1, 2, 4 and 5 all fall inside it.
                ResolvedName = "X",
                Unit = "s",
                DataType = "timespan",
                Format = "s",
                InitialVisibleRange = new ChartAxisVisibleRangeDto
                {
                    From = "0",
                    To = "10",
                }
            },
        },
    };
    
    /// <summary>
    /// Only ResolvedSlots carries content; the id, name, charts and slots are empty. The one slot's
    /// SlotId equals the series' SourceSlotId, and its execution Id equals
    /// _staticDataSource.ScriptExecutionId, so series, slot and lines all point at the same run.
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
                // The slot has no name, outputs or style of its own. Its execution is in state
                // Finished, with experiment, channel, test cell and script left null.
                Name = "",
                Outputs = Array.Empty<ChartSourceFileDto>(),
                ResolvedSameColorCountForLineStroke = 0,
                Style = null,
                ResolvedStyle = null,
                SlotId = "8bdd26a5-7b9d-4e4e-952e-372c93fa9971".ToGuidWithDefault(),
                ScriptExecution = new ScriptExecutionDto
                {
                    Id = Guid.Parse(
                        "48603da6-7432-4f74-ad80-256156702a43"),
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
    /// Five record lines that hold t and V12 pairs as strings. In the third line t is "asdsdfdf",
    /// which cannot be read as a number, while its V12 value of 11 is an ordinary number.
    /// </summary>
    private StaticDataSeriesInput _staticDataSource = new()
    {
        ScriptExecutionId = Guid.Parse("48603da6-7432-4f74-ad80-256156702a43"),
        FileName = "Output.txt",
        Lines =
        [
            new ScriptExecutionOutputLineDto
            {
                // The keys of each Values map are the same names the series uses for XField (t)
                // and YField (V12).
                Values = new Dictionary<string, string>
                {
                    { "t", "1" },
                    { "V12", "10" },
                },
                IsRecord = true,
                LineNumber = 0
            },
            new ScriptExecutionOutputLineDto
            {
                Values = new Dictionary<string, string>
                {
                    { "t", "2" },
                    { "V12", "9" },
                },
                IsRecord = true,
                LineNumber = 1
            },
            new ScriptExecutionOutputLineDto
            {
                Values = new Dictionary<string, string>
                {
                    { "t", "asdsdfdf" },
                    { "V12", "11" },
                },
                IsRecord = true,
                LineNumber = 2
            },
            new ScriptExecutionOutputLineDto
            {
                Values = new Dictionary<string, string>
                {
                    { "t", "4" },
                    { "V12", "10.3" },
                },
                IsRecord = true,
                LineNumber = 2
            },

            new ScriptExecutionOutputLineDto
            {
                Values = new Dictionary<string, string>
                {
                    { "t", "5" },
                    { "V12", "10" },
                },
                IsRecord = true,
                LineNumber = 3
            },
        ],
    };

    /// <summary>
    /// Emits a heading and then one ElChart with two parameters. Sequence numbers 0 to 3 are
    /// constants, because Blazor uses them to match frames between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<h3>NaN on X EL-Chart</h3>\n\n");
        builder.OpenComponent<ElChart>(1);
        // Each render builds a new view model, but it points at the same three field instances.
        // UiSettings is a default ChartUiSettings2.
        builder.AddComponentParameter(2, "ViewModel", new ElChartViewModel
        {
            Chart = _chartSettingsDto,
            DataView = _dataView,
            StaticDataSource = _staticDataSource,
            MergedFilter = new ChartSettingsFilterDto(false, Array.Empty<ChartSeriesValueFilterDto>()),
            AreaUiSettings = new DataViewPageChartsAreaUiSettings
            {
                IsAutoscrollEnabled = false,
                IsZoomOnLoad = false
            },
            UiSettings = new ChartUiSettings2()
        });
        builder.AddComponentParameter(3, "IsSelected", false);
        builder.CloseComponent();
    }
}
