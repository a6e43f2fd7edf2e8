/*
 * Sets up a fixed, in-memory chart demo with both zero lines switched on through ShowXZero and
 * ShowYZero. Three gray series plot "V12", "V1R" and "V2R" against "t" from "Output.txt" of one
 * slot. The slot GUID ties each series to the single resolved slot in _dataView, and that slot's
 * execution Id equals the ScriptExecutionId of _staticDataSource, so series, slot and rows line up
 * only while those GUIDs and the file name agree across all three fields.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Domains.DataViews.UiSettings;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.DesignDemo.ElChartDemos;

public partial class DemoPageElChartShowZero : ComponentBase
{
  private ChartSettingsDto _chartSettingsDto = new()
  {
    Id = "3e673460-5d7c-4804-8460-2fdc7086d555".ToGuidWithDefault(),
    Position = 0,
    AspectRatioOneToOne = false,
    ShowXZero = true,
    ShowYZero = true,
    Series =
    [
    new ChartSeriesDto
    {
      // Every series leaves YAxisId and XAxisId empty, while YAxes and XAxes each hold exactly one
      // axis.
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
          // Each series asks for a "cycle" label, but no row in _staticDataSource has a "cycle"
          // key.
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
          // This series keeps Style as DefaultGray, but its ResolvedStyle is that resolved gray
          // passed through Dashed with 1, so the two style fields differ.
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
        DemoChartSettings.Dashed(DemoChartSettings.ToResolved(DemoChartSettings.DefaultGray), 1)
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
          // Dashed gets 2 here and 1 on V1R, and V12 uses the resolved gray as is, so the three
          // series differ only in that call.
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
        DemoChartSettings.Dashed(DemoChartSettings.ToResolved(DemoChartSettings.DefaultGray), 2)
    }
    ],
    YAxes =
    [
    new ChartAxisDto
    {
      // The range bounds are strings, and this axis is typed "decimal" with unit V while the X
      // axis is "timespan" with unit s, matching the series fields.
      ResolvedName = "X",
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
  /// Charts and Slots stay empty; only the one resolved slot carries data, with no style, no
  /// outputs and a finished execution.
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
      // SlotId repeats the SourceSlotId of every series, and the execution Id below repeats the
      // ScriptExecutionId of _staticDataSource.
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

  /// <summary>
  /// Four record rows, LineNumber 0 to 3, with t at 1, 2, 3 and 5, so x jumps from 3 to 5. "V12" is
  /// in every row, "V1R" only at t 2 and 3, and "V2R" in none, so the third series gets no points
  /// here.
  /// </summary>
  private StaticDataSeriesInput? _staticDataSource = new()
  {
    ScriptExecutionId = Guid.Parse("1177d2c1-48d0-4c9e-aef3-466ca12f21bb"),
    FileName = "Output.txt",
    Lines =
    [
    new ScriptExecutionOutputLineDto
    {
      // Values are strings keyed by the field Name that each series' XField or YField uses.
      Values = new Dictionary<string, string>
      {
        ["t"] = "1",
        ["V12"] = "10"
      },
      IsRecord = true,
      LineNumber = 0
    },
    new ScriptExecutionOutputLineDto
    {
      Values = new Dictionary<string, string>
      {
        ["t"] = "2",
        ["V12"] = "9",
        ["V1R"] = "12"
      },
      IsRecord = true,
      LineNumber = 1
    },
    new ScriptExecutionOutputLineDto
    {
      Values = new Dictionary<string, string>
      {
        ["t"] = "3",
        ["V12"] = "11",
        ["V1R"] = "15"
      },
      IsRecord = true,
      LineNumber = 2
    },
    new ScriptExecutionOutputLineDto
    {
      Values = new Dictionary<string, string>
      {
        ["t"] = "5",
        ["V12"] = "10",
      },
      IsRecord = true,
      LineNumber = 3
    }
    ]
  };
}
