/*
 * Renders a chart with logarithmic X and Y axes and feeds it values a log scale cannot place:
 * zero, negatives, and one X value that is not a number. The chart settings, a data view with one
 * resolved slot, and the static output lines are field initializers. They are handed to ElChart in
 * a new view model on each render. The series finds its data through equal values: SourceSlotId
 * matches the slot's SlotId, SourceFileName matches the source's FileName, and the slot's
 * execution Id matches the source's ScriptExecutionId.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Domains.DataViews.UiSettings;
using SollaRix.Server.WebUi.Domains.ScriptExecutions.Charts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using YamlDotNet.Core.Tokens;

namespace SollaRix.Server.WebUi.Domains.DesignDemo.ElChartDemos;

public class DemoPageElChartInvalidLogValues : ComponentBase
{
    /// <summary>
    /// Single series plotting V12 against t. No Name is assigned to it.
    /// </summary>
    private ChartSettingsDto _chartSettingsDto = new()
    {
        Id = "3e673460-5d7c-4804-8460-2fdc7086d555".ToGuidWithDefault(Guid.Empty),
        Position = 0,
        AspectRatioOneToOne = false,
        ShowXZero = false,
        ShowYZero = false,
        Series =
        [
            new ChartSeriesDto()
            {
                YAxisId = "",
                YField = new ChartSeriesDatabaseFieldDto() { Name = "V12", Unit = "V" },
                LabelFields =
                [
                    new ChartSeriesLabelDto()
                    {
                        Field = "cycle",
                        Unit = "",
                        Format = ""
                    }
                ],
                XAxisId = "",
                XField = new ChartSeriesDatabaseFieldDto() { Name = "t", Unit = "s" },
                Style = DemoChartSettings.DefaultGray,
                ResolvedStyle = DemoChartSettings.ToResolved(DemoChartSettings.DefaultGray),
                SourceFileName = "Output.txt",
                SourceSlotId = "8bdd26a5-7b9d-4e4e-952e-372c93fa9971".ToGuidWithDefault(Guid.Empty),
                ResolvedYName = "V12"
            }
        ],
        YAxes =
        [
            new ChartAxisDto()
            {
                // With Log set, this range starts at 0, which has no logarithm. The V12 values run
                // from -2 to 11, so the records holding 0, -1 and -2 lie outside the log domain.
                ResolvedName = "Y",
                Unit = "V",
                DataType = "decimal",
                Format = "V",
                Log = true,
                InitialVisibleRange = new ChartAxisVisibleRangeDto() { From = "0", To = "12" },
            }
        ],
        XAxes =
        [
            new ChartAxisDto()
            {
                // The X axis is logarithmic as well, and its range from 0 to 10 also starts at 0.
                // The t values -1 and 0 cannot be placed on it.
                ResolvedName = "X",
                Unit = "s",
                DataType = "timespan",
                Format = "s" ,
                Log = true,
                InitialVisibleRange = new ChartAxisVisibleRangeDto() { From = "0", To = "10" },
            }
        ]
    };

    /// <summary>
    /// The resolved slot's SlotId and its script execution Id are the keys that the series and
    /// _staticDataSource refer to.
    /// </summary>
    private DataViewDto _dataView = new()
    {
        Id = Guid.Empty,
        Description = "",
        Name = "",
        Type = DataViewTypeDto.Manual,
        Charts = [],
        Slots = [],
        ResolvedSlots =
        [
            new ResolvedDataViewSlotDto()
            {
                Name = "",
                Outputs = [],
                ResolvedSameColorCountForLineStroke = 0,
                Style = null,
                ResolvedStyle = null,
                SlotId = "8bdd26a5-7b9d-4e4e-952e-372c93fa9971".ToGuidWithDefault(Guid.Empty),
                ScriptExecution = new ScriptExecutionDto()
                {
                    Id = Guid.Parse("48603da6-7432-4f74-ad80-256156702a43"),
                    Attempt = 0,
                    State = Domain.Common.Contract.ScriptExecutions.ScriptExecutionState.Success,
                    Channel = null,
                    Experiment = null,
                    RelativeExportPath = null,
                    Script = null,
                    TestCell = null
                }
            }
        ]
    };
    
    /// <summary>
    /// Eight records in three groups separated by blank lines. The first group has t = -1, 0 and a
    /// non-numeric string. The second has t = 3.2, 3.5, 4 with V12 = 2, 1, 0. The last has t = 5, 6
    /// with negative V12. Only t=3.2 and t=3.5 have positive values on both axes.
    /// </summary>
    private StaticDataSeriesInput _staticDataSource = new StaticDataSeriesInput
    {
        ScriptExecutionId = Guid.Parse("48603da6-7432-4f74-ad80-256156702a43"),
        FileName = "Output.txt",
        Lines =
        [
            new ScriptExecutionOutputLineDto { Values = new Dictionary<string, string>() { { "t", "-1" }, { "V12", "10" } }, IsRecord = true, LineNumber = 0 },
            new ScriptExecutionOutputLineDto { Values = new Dictionary<string, string>() { { "t", "0" }, { "V12", "9" } }, IsRecord = true, LineNumber = 1 },
            new ScriptExecutionOutputLineDto { Values = new Dictionary<string, string>() { { "t", "asdsdfdf" }, { "V12", "11" } }, IsRecord = true, LineNumber = 2 },

            new ScriptExecutionOutputLineDto { Values = new Dictionary<string, string>() { { "t", "3.2" }, { "V12", "2" } }, IsRecord = true, LineNumber = 3 },
            new ScriptExecutionOutputLineDto { Values = new Dictionary<string, string>() { { "t", "3.5" }, { "V12", "1" } }, IsRecord = true, LineNumber = 4 },
            new ScriptExecutionOutputLineDto { Values = new Dictionary<string, string>() { { "t", "4" }, { "V12", "0" } }, IsRecord = true, LineNumber = 5 },

            new ScriptExecutionOutputLineDto { Values = new Dictionary<string, string>() { { "t", "5" }, { "V12", "-1" } }, IsRecord = true, LineNumber = 6},
            new ScriptExecutionOutputLineDto { Values = new Dictionary<string, string>() { { "t", "6" }, { "V12", "-2"} }, IsRecord = true, LineNumber = 7},
        ]
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers 0 to 3 must stay fixed literals so Blazor's diff matches elements
        // between renders.
        builder.AddMarkupContent(0, "<h3>Invalid Log Values on X EL-Chart</h3>\n\n");
        builder.OpenComponent<ElChart>(1);
        // The view model is rebuilt on each render from the same field instances. The empty filter
        // array and the two false area flags are passed as they are.
        builder.AddComponentParameter(2, "ViewModel", new ElChartViewModel()
        {
            Chart = _chartSettingsDto,
            DataView = _dataView,
            StaticDataSource = _staticDataSource,
            MergedFilter = new ChartSettingsFilterDto(false, Array.Empty<ChartSeriesValueFilterDto>()),
            AreaUiSettings = new DataViewPageChartsAreaUiSettings() { IsAutoscrollEnabled = false, IsZoomOnLoad = false },
            UiSettings = new ChartUiSettings2()
        });
        // "ViewModel" and "IsSelected" are matched by name to ElChart's parameters.
        builder.AddComponentParameter(3, "IsSelected", false);
        builder.CloseComponent();
    }
}
