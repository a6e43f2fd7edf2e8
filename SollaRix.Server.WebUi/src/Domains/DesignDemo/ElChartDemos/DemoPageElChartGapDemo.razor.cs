/*
 * Renders one chart whose static data has a gap in it. Three objects are built as field
 * initializers: the chart settings, a data view with one resolved slot, and a list of output
 * lines. On every render they are passed to ElChart inside a new view model. The series, the slot
 * and the static source are linked only by equal values. The series' SourceSlotId equals the
 * slot's SlotId, its SourceFileName equals the source's FileName, and the slot's script execution
 * Id equals the source's ScriptExecutionId. Change one of these and you must change the others to
 * match.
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

public class DemoPageElChartGapDemo : ComponentBase
{
    /// <summary>
    /// Chart with a single series that plots V12 in volts against t in seconds. The Y axis is
    /// decimal and the X axis is a timespan. The series Name uses StaticDataSeriesName, which is
    /// declared further down. That works because it is a const; instance field initializers, by
    /// contrast, run from top to bottom.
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
                Name = StaticDataSeriesName,
                ResolvedYName = "V12"
            }
        ],
        YAxes =
        [
            new ChartAxisDto()
            {
                // The range from -1 to 11 brackets every numeric V12 value in the data, which runs
                // from 6 to 10.
                ResolvedName = "Y",
                Unit = "V",
                DataType = "decimal",
                Format = "V",
                InitialVisibleRange = new ChartAxisVisibleRangeDto() { From = "-1", To = "11" },
            }
        ],
        XAxes =
        [
            new ChartAxisDto()
            {
                // The range from 0 to 7 covers t from 1 to 6, including the empty stretch between
                // t=3 and t=5.
                ResolvedName = "X",
                Unit = "s",
                DataType = "timespan",
                Format = "s" ,
                InitialVisibleRange = new ChartAxisVisibleRangeDto() { From = "0", To = "7" },
            }
        ]
    };

    private const string StaticDataSeriesName = "StaticDataDemo";

    /// <summary>
    /// The single resolved slot is marked Success. Its SlotId and its execution Id are the values
    /// the series and _staticDataSource refer to.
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
    /// Five records with t = 1, 2, 3, 5, 6. At t=3, V12 is the text "nan" instead of a number, and
    /// no record has t=4. The data therefore contains both a non-numeric value and a skipped x
    /// step. LineNumber counts 0 to 4 in list order.
    /// </summary>
    private StaticDataSeriesInput _staticDataSource = new StaticDataSeriesInput
    {
        ScriptExecutionId = Guid.Parse("48603da6-7432-4f74-ad80-256156702a43"),
        FileName = "Output.txt",
        Lines =
        [
            new ScriptExecutionOutputLineDto { Values = new Dictionary<string, string>() { { "t", "1" }, { "V12", "10" } }, IsRecord = true, LineNumber = 0} ,
            new ScriptExecutionOutputLineDto { Values = new Dictionary<string, string>() { { "t", "2" }, { "V12", "9" } }, IsRecord = true, LineNumber = 1 },
            new ScriptExecutionOutputLineDto { Values = new Dictionary<string, string>() { { "t", "3" }, { "V12", "nan" } }, IsRecord = true, LineNumber = 2 },
            new ScriptExecutionOutputLineDto { Values = new Dictionary<string, string>() { { "t", "5" }, { "V12", "7" } }, IsRecord = true, LineNumber = 3 },
            new ScriptExecutionOutputLineDto { Values = new Dictionary<string, string>() { { "t", "6" }, { "V12", "6"} }, IsRecord = true, LineNumber = 4},
        ]
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers 0 to 3 are fixed literals. Blazor's render-tree diff relies on them
        // staying the same for the same element on every render.
        builder.AddMarkupContent(0, "<h3>Gap</h3>\n\n");
        builder.OpenComponent<ElChart>(1);
        // A new view model is created on each render, but it points to the same field instances
        // each time, so state held in them is shared across renders.
        builder.AddComponentParameter(2, "ViewModel", new ElChartViewModel()
        {
            Chart = _chartSettingsDto,
            DataView = _dataView,
            StaticDataSource = _staticDataSource,
            MergedFilter = new ChartSettingsFilterDto(false, Array.Empty<ChartSeriesValueFilterDto>()),
            AreaUiSettings = new DataViewPageChartsAreaUiSettings() { IsAutoscrollEnabled = false, IsZoomOnLoad = false },
            UiSettings = new ChartUiSettings2()
        });
        // Blazor matches these strings against ElChart's parameter property names. Renaming a
        // property there means changing the string here.
        builder.AddComponentParameter(3, "IsSelected", false);
        builder.CloseComponent();
    }
}
