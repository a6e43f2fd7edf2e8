/*
 * Builds a fixed chart demo with both zero lines off through ShowXZero and ShowYZero. Three series
 * plot "V12", "V1R" and "V2R" against "t" from "Output.txt" and differ by color rather than dash
 * pattern. Each series names one slot GUID, which matches the single resolved slot in _dataView
 * and so ties the series to a finished script execution. No static data rows are declared in this
 * class.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Utils.Common.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace SollaRix.Server.WebUi.Domains.DesignDemo.ElChartDemos;

public partial class DemoPageElChartSimple : ComponentBase
{
  /// <summary>
  /// The framework's dependency injection sets this property after the component is constructed, so
  /// it has no value yet while the field initializers below run.
  /// </summary>
  [Inject] private IJSRuntime JsRuntime { get; set; }

  /// <summary>
  /// The chart holds one Y axis and one X axis, and every series leaves its axis ids empty.
  /// </summary>
  private ChartSettingsDto _chartSettingsDto = new()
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
      // V12 uses the resolved gray unchanged, while V1R and V2R pass that same resolved gray
      // through Red and Blue.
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
          Unit = "",
          Field = "cycle",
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
      ResolvedYName = "V12"
    },
    new ChartSeriesDto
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
          // Style stays DefaultGray while ResolvedStyle is the Red variant, so the two style
          // fields differ for this series.
          Unit = "",
          Field = "cycle",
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
      ResolvedYName = "V1R",
      Style = DemoChartSettings.DefaultGray,
      ResolvedStyle =
        DemoChartSettings.Red(DemoChartSettings.ToResolved(DemoChartSettings.DefaultGray))
    },
    new ChartSeriesDto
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
          // Each series requests a "cycle" label with empty unit and format.
          Unit = "",
          Field = "cycle",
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
      ResolvedStyle =
        DemoChartSettings.Blue(DemoChartSettings.ToResolved(DemoChartSettings.DefaultGray))
    }
    ],
    YAxes =
    [
    new ChartAxisDto
    {
      // The visible range bounds are strings: "0.5" to "4" on this decimal Y axis in V.
      ResolvedName = "Y",
      Unit = "V",
      DataType = "decimal",
      Format = "V",
      InitialVisibleRange = new ChartAxisVisibleRangeDto
      {
        From = "0.5",
        To = "4"
      }
    }
    ],
    XAxes =
    [
    new ChartAxisDto
    {
      // The X axis is typed "timespan" with unit s and a string range from "150000" to "300000".
      ResolvedName = "X",
      Unit = "s",
      DataType = "timespan",
      Format = "s",
      InitialVisibleRange = new ChartAxisVisibleRangeDto
      {
        From = "150000",
        To = "300000"
      }
    }
    ]
  };

  /// <summary>
  /// Charts and Slots are empty; only ResolvedSlots carries data, and its SlotId repeats the
  /// SourceSlotId of every series.
  /// </summary>
  private DataViewDto _dataView = new()
  {
    Id = Guid.Parse("40000000-0000-0000-0000-000000000000"),
    Description = "",
    Name = "",
    Type = DataViewTypeDto.Manual,
    Charts = [],
    Slots = [],
    ResolvedSlots =
    [
    new ResolvedDataViewSlotDto
    {
      // The execution is Finished on attempt 0, with Experiment, Channel, TestCell, Script and
      // RelativeExportPath all null.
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
}
