/*
 * Renders a demo page with one ElChart whose two axes are both marked Absolute, fed from 1000
 * in-memory lines rather than live script output. Three fields are built once per component
 * instance: the chart settings, a data view with one resolved slot, and the static data source.
 * BuildRenderTree wraps them in a new view model on each render. The fields are linked by repeated
 * values: the series' SourceSlotId equals the resolved slot's SlotId, the slot's script execution
 * Id equals the static source's ScriptExecutionId, and the series' SourceFileName equals the
 * source's FileName.
 */
using System.Globalization;
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Domains.DataViews.UiSettings;
using SollaRix.Server.WebUi.Domains.ScriptExecutions.Charts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.DesignDemo.ElChartDemos;

/// <summary>
/// Builds its render tree in code instead of from markup, so the chart and data objects live as
/// instance fields.
/// </summary>
public class DemoPageElChartAbs : ComponentBase
{

    /// <summary>
    /// The series' XField and YField names and the SourceFileName must equal the keys in each
    /// line's Values and the FileName of the static data source, or the series finds no points.
    /// </summary>
    private ChartSettingsDto _chartSettingsDto = new ChartSettingsDto()
    {
        Id = "3e673460-5d7c-4804-8460-2fdc7086d555".ToGuidWithDefault(),
        Position = 0,
        AspectRatioOneToOne = false,
        ShowXZero= false,
        ShowYZero = false,



        Series =
        [
            new ChartSeriesDto()
            {
                // The series plots the "🐈" values on X against the "🐕" values on Y, both in volts.
                // ResolvedYName repeats the Y field name.
                YAxisId= "",
                YField = new ChartSeriesDatabaseFieldDto()
                {
                    Name = "🐕",
                    Unit = "V",
                },
                LabelFields =
                [
                    new ChartSeriesLabelDto()
                    {
                        Field = "cycle",
                        Unit = "",
                        Format = ""
						
					},
				],
				
				XAxisId = "",
                XField = new ChartSeriesDatabaseFieldDto()
                {
                    Name = "🐈",
                    Unit = "V",
                },
                SourceFileName = "Output.txt",
                Style = DemoChartSettings.DefaultGray,
                ResolvedStyle = DemoChartSettings.ToResolved(DemoChartSettings.DefaultGray),
                SourceSlotId = "8bdd26a5-7b9d-4e4e-952e-372c93fa9971".ToGuidWithDefault(),

                ResolvedYName = "🐕",
			},
        ],
        YAxes =
        [
            new ChartAxisDto()
            {
                // Both axes start with a visible range of 1 to 1000, given as strings. With Y data
                // running from -500 to 499, only raw values from 1 to 499 fall inside that initial
                // range.
                ResolvedName = "Y",
                Unit = "V",
                DataType = "decimal",
                Format = "V",
                Absolute = true,
                InitialVisibleRange = new ChartAxisVisibleRangeDto()
                {
                    From = "1",
                    To = "1000",
                }
			},
		],
        XAxes =
        [
            new ChartAxisDto()
            {
                // Mirrors the Y axis settings. With X data running from -50 to 949, raw values
                // from 1 to 949 fall inside the initial range.
                ResolvedName = "X",
                Unit = "V",
                DataType = "decimal",
                Format = "V",


                Absolute = true,
                InitialVisibleRange = new ChartAxisVisibleRangeDto()
                {
                    From = "1",
                    To = "1000",
                }
            },
        ]
    };
    /// <summary>
    /// The view lists no Charts or Slots of its own. It carries only the resolved slot whose id and
    /// script execution match the series and the static source.
    /// </summary>
    private DataViewDto _dataView = new DataViewDto()
    {
        Id = Guid.Empty,
        Description = "",
        Name = "",
        Type = DataViewTypeDto.Dynamic,
        Charts = [],
        Slots = [],
        ResolvedSlots =
        [
	        new ResolvedDataViewSlotDto
	        {
		        // Only SlotId and ScriptExecution.Id carry values that other fields repeat. The
		        // remaining members are empty, zero or null.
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
			        State = ScriptExecutionState.Scheduled,
			        Experiment = null,
			        Channel = null,
			        TestCell = null,
			        Script = null,
			        RelativeExportPath = null,
		        },
	        },
        ],
    };
    /// <summary>
    /// The X values run from -50 to 949 and the Y values from -500 to 499 (line 0 gives X=-50,
    /// Y=-500; line 999 gives X=949, Y=499), so both series cross zero and the negative half shows
    /// what the Absolute axes do.
    /// </summary>
    private StaticDataSeriesInput _staticDataSource = new()
    {
        ScriptExecutionId = Guid.Parse("48603da6-7432-4f74-ad80-256156702a43"),
        FileName = "Output.txt",
        Lines = Enumerable.Range(0, 1000).Select(i => new ScriptExecutionOutputLineDto
        {
	        Values = new Dictionary<string, string>{{ "🐈", string.Format(CultureInfo.InvariantCulture, "{0}", i-50) }, { "🐕", string.Format(CultureInfo.InvariantCulture, "{0}", i-500) }},
	        IsRecord = true,
	        LineNumber = i,
        }).ToList()
    };

    /// <summary>
    /// The sequence numbers 0 to 3 are literal constants, so Blazor's diffing sees the same
    /// structure on every render. Keep them fixed when editing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<h3>Absolute Axis EL-Chart</h3>\n\n");
        // Parameters must be added between OpenComponent and CloseComponent. Autoscroll and
        // zoom-on-load are turned off, and the merged filter is built empty.
        builder.OpenComponent<ElChart>(1);
        // A new view model is created on every render, while the settings, view and data objects
        // are reused from the fields.
        builder.AddComponentParameter(2, "ViewModel", new ElChartViewModel()
        {
            Chart = _chartSettingsDto,
            DataView = _dataView,
            StaticDataSource = _staticDataSource,
            MergedFilter = new ChartSettingsFilterDto(false, []),
            AreaUiSettings = new DataViewPageChartsAreaUiSettings()
            {
                IsAutoscrollEnabled = false,
                IsZoomOnLoad = false,
            },
            UiSettings = new ChartUiSettings2(),
        });
        // The chart is always rendered unselected. CloseComponent ends the ElChart frame opened
        // above.
        builder.AddComponentParameter(3, "IsSelected", false);
        builder.CloseComponent();
    }
}
