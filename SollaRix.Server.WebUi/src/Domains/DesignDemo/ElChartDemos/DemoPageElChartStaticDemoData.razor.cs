/*
 * Renders a heading and one ElChart whose inputs are all fixed in fields: chart settings with one
 * series, a data view with one resolved slot, and four in-memory output lines as the static data
 * source. The values that link these fields are equal: the series' SourceSlotId equals the slot's
 * SlotId, the slot's script execution Id equals the data source's ScriptExecutionId, and
 * SourceFileName equals FileName "Output.txt".
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using Microsoft.AspNetCore.Components;
using SollaRix.Server.WebUi.Domains.DataViews.UiSettings;
using SollaRix.Server.WebUi.Domains.ScriptExecutions.Charts;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Utils.Common.Extensions;
using System;
using System.Collections.Generic;

namespace SollaRix.Server.WebUi.Domains.DesignDemo.ElChartDemos;

public class DemoPageElChartStaticDemoData : ComponentBase
{
	/// <summary>
	/// The single series plots field V12 in volts against t in seconds, and these field names are
	/// the same keys used in each output line's Values dictionary.
	/// </summary>
	private readonly ChartSettingsDto _chartSettingsDto = new ChartSettingsDto
	{
		Id = "3e673460-5d7c-4804-8460-2fdc7086d555".ToGuidWithDefault(),
		Position = 0,
		AspectRatioOneToOne = false,
		ShowXZero = false,
		ShowYZero = false,
		Series = new[]
		{
			new ChartSeriesDto
			{
				YAxisId = "",
				YField = new ChartSeriesDatabaseFieldDto { Name = "V12", Unit = "V" },
				LabelFields = new[] { new ChartSeriesLabelDto { Field = "cycle", Unit = "", Format = "" } },
				XAxisId = "",
				XField = new ChartSeriesDatabaseFieldDto { Name = "t", Unit = "s" },
				Style = DemoChartSettings.DefaultGray,
				ResolvedStyle = DemoChartSettings.ToResolved(DemoChartSettings.DefaultGray),
				SourceFileName = "Output.txt",
				SourceSlotId = "8bdd26a5-7b9d-4e4e-952e-372c93fa9971".ToGuidWithDefault(),
				ResolvedYName = "V12"
			}
		},
		YAxes = new[]
		{
			new ChartAxisDto
			{
				// The visible range is given as strings; 0 to 12 takes in every V12 value in the
				// data source, which all lie between 9 and 11.
				ResolvedName = "Y",
				Unit = "V",
				DataType = "decimal",
				Format = "V",
				InitialVisibleRange = new ChartAxisVisibleRangeDto
				{
					From = "0",
					To = "12"
				}
			}
		},
		XAxes = new[]
		{
			new ChartAxisDto
			{
				// The time axis shows 0 to 10, wider than the sample times 1, 2, 3 and 5, so all
				// four points fall inside it.
				ResolvedName = "X",
				Unit = "s",
				DataType = "timespan",
				Format = "s",
				InitialVisibleRange = new ChartAxisVisibleRangeDto
				{
					From = "0",
					To = "10"
				}
			}
		}
	};

	/// <summary>
	/// Only ResolvedSlots has content here; Charts and Slots are set to empty arrays rather than
	/// left null.
	/// </summary>
	private readonly DataViewDto _dataView = new DataViewDto
	{
		Id = Guid.Empty,
		Description = "",
		Name = "",
		Type = DataViewTypeDto.Graphs,
		Charts = Array.Empty<ChartSettingsDto>(),
		Slots = Array.Empty<DataViewSlotDto>(),
		ResolvedSlots = new[]
		{
			new ResolvedDataViewSlotDto
			{
				Name = "",
				Outputs = Array.Empty<Domain.Measurements.Contract.ChartSourceFileDto>(),
				ResolvedSameColorCountForLineStroke = 0,
				Style = null,
				ResolvedStyle = null,
				SlotId = "8bdd26a5-7b9d-4e4e-952e-372c93fa9971".ToGuidWithDefault(),
				ScriptExecution = new Domain.Measurements.Contract.ScriptExecutionDto
				{
					Id = Guid.Parse("48603da6-7432-4f74-ad80-256156702a43"),
					Attempt = 0,
					State = Domain.Common.Contract.ScriptExecutions.ScriptExecutionState.Finished,
					Experiment = null,
					Channel = null,
					TestCell = null,
					Script = null,
					RelativeExportPath = null
				}
			}
		}
	};

	/// <summary>
	/// Four record lines where t jumps from 3 to 5, so the points are not evenly spaced in time.
	/// </summary>
	private readonly StaticDataSeriesInput _staticDataSource = new()
	{
		ScriptExecutionId = Guid.Parse("48603da6-7432-4f74-ad80-256156702a43"),
		FileName = "Output.txt",
		Lines = new List<Domain.Measurements.Contract.ScriptExecutionOutputLineDto>
		{
			new() { LineNumber = 0, IsRecord = true, Values = new Dictionary<string, string> { ["t"] = "1", ["V12"] = "10" } },
			new() { LineNumber = 1, IsRecord = true, Values = new Dictionary<string, string> { ["t"] = "2", ["V12"] = "9" } },
			new() { LineNumber = 2, IsRecord = true, Values = new Dictionary<string, string> { ["t"] = "3", ["V12"] = "11" } },
			new() { LineNumber = 3, IsRecord = true, Values = new Dictionary<string, string> { ["t"] = "5", ["V12"] = "10" } }
		}
	};

	protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
	{
		__builder.AddMarkupContent(0, "<h3>Static Data EL-Chart</h3>\n\n");
		// The sequence numbers 0 to 3 are fixed constants so Blazor's diffing can match these
		// frames across renders.
		__builder.OpenComponent<ElChart>(1);
		// A new view model is built on each render, with no value filter and with autoscroll and
		// zoom-on-load both off.
		__builder.AddComponentParameter(2, "ViewModel", new ElChartViewModel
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
		__builder.AddComponentParameter(3, "IsSelected", false);
		__builder.CloseComponent();
	}
}
