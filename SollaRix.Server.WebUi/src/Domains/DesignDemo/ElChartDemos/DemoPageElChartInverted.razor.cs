/*
 * Renders a chart with both axes inverted over 1,000 generated points. The field names are
 * non-ASCII emoji strings. The chart settings, a data view with one resolved slot, and the
 * generated lines are field initializers. They reach ElChart through a new view model built on
 * each render. The series finds its data because SourceSlotId, SourceFileName and the slot's
 * execution Id equal the slot's SlotId, the source's FileName and its ScriptExecutionId.
 */
using System.Globalization;
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Domains.DataViews.UiSettings;
using SollaRix.Server.WebUi.Domains.ScriptExecutions.Charts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.DesignDemo.ElChartDemos;

public class DemoPageElChartInverted : ComponentBase
{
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
                // The Y field "🐕" also appears as ResolvedYName and as a key in every generated
                // line; the X field "🐈" is also a key in every line. These strings must match
                // character for character in all places.
                YAxisId = "",
                YField = new ChartSeriesDatabaseFieldDto() { Name = "🐕", Unit = "V" },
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
                XField = new ChartSeriesDatabaseFieldDto() { Name = "🐈", Unit = "V" },
                Style = DemoChartSettings.DefaultGray,
                ResolvedStyle = DemoChartSettings.ToResolved(DemoChartSettings.DefaultGray),
                SourceFileName = "Output.txt",
                SourceSlotId = "8bdd26a5-7b9d-4e4e-952e-372c93fa9971".ToGuidWithDefault(Guid.Empty),
                ResolvedYName = "🐕"
            }
        ],
        YAxes =
        [
            new ChartAxisDto()
            {
                // The inverted Y range from -500 to 500 holds every generated y, from -500 at i=0
                // to 499 at i=999.
                ResolvedName = "Y",
                Unit = "V",
                DataType = "decimal",
                Format = "V",
                Invert = true,
                InitialVisibleRange = new ChartAxisVisibleRangeDto() { From = "-500", To = "500" },
            }
        ],
        XAxes =
        [
            new ChartAxisDto()
            {
                // The inverted X range from -100 to 1000 holds every generated x, from -50 at i=0
                // to 949 at i=999. Both axes are decimal in volts.
                ResolvedName = "X",
                Unit = "V",
                DataType = "decimal",
                Format = "V" ,
                Invert = true,
                InitialVisibleRange = new ChartAxisVisibleRangeDto() { From = "-100", To = "1000" },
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
    /// For i from 0 to 999, x = i - 50 and y = i - 500, so every point lies on y = x - 450. For
    /// example, i=0 gives (-50, -500) and i=550 gives (500, 50). The invariant culture keeps the
    /// minus sign and digits the same whatever the server's culture. ToList builds the lines once
    /// per component instance instead of re-running the query.
    /// </summary>
    private StaticDataSeriesInput _staticDataSource = new()
    {
        ScriptExecutionId = Guid.Parse("48603da6-7432-4f74-ad80-256156702a43"),
        FileName = "Output.txt",
        Lines = Enumerable.Range(0, 1000).Select(i => new ScriptExecutionOutputLineDto
        {
            Values = new Dictionary<string, string>
            {
                { "🐈",  (i - 50).ToString(CultureInfo.InvariantCulture) }, { "🐕", (i - 500).ToString(CultureInfo.InvariantCulture) }
            },
            IsRecord = true, LineNumber = i
        }).ToList()
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers 0 to 3 stay fixed literals for Blazor's render-tree diff.
        builder.AddMarkupContent(0, "<h3>Inverted Axis EL-Chart</h3>\n\n");
        builder.OpenComponent<ElChart>(1);
        // A new view model on each render, pointing at the same chart, data view and static source
        // instances.
        builder.AddComponentParameter(2, "ViewModel", new ElChartViewModel()
        {
            Chart = _chartSettingsDto,
            DataView = _dataView,
            StaticDataSource = _staticDataSource,
            MergedFilter = new ChartSettingsFilterDto(false, Array.Empty<ChartSeriesValueFilterDto>()),
            AreaUiSettings = new DataViewPageChartsAreaUiSettings() { IsAutoscrollEnabled = false, IsZoomOnLoad = false },
            UiSettings = new ChartUiSettings2()
        });
        // The parameter names must match ElChart's property names.
        builder.AddComponentParameter(3, "IsSelected", false);
        builder.CloseComponent();
    }
}
