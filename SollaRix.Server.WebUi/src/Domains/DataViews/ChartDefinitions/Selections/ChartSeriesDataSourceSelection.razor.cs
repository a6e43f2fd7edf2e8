/*
 * Renders a card of editors for one chart series' data source: a data-view slot, a file, label
 * fields, X and Y fields and a display name. The render tree is built by hand. Most child change
 * callbacks write straight into the shared Series object and then raise SeriesChanged with that
 * same instance. The X and Y editors are limited by the first series in Chart.Series, unless the
 * series being edited is that first series. Choosing a slot or changing a field can also recolor
 * the series line.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Utils.Common;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using SollaRix.Server.Utils.Common.Extensions;

namespace SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions.Selections;

public class ChartSeriesDataSourceSelection : ComponentBase
{

	[Parameter]
	public required DataViewDto DataView { get; set; }

	[Parameter]
	public required UpdateChartSettingsDto Chart { get; set; }
	
	/// <summary>
	/// This object is changed in place by the callbacks below, and the same reference is passed
	/// back through SeriesChanged.
	/// </summary>
	[Parameter]
	public required UpdateChartSeriesDto Series { get; set; }
	
	
	[Parameter] 
	public EventCallback<UpdateChartSeriesDto> SeriesChanged { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<HxCard>(0);
		builder.AddComponentParameter(1, "CssClass", "");
		// The body is a method group cast to RenderFragment, so the card body is rebuilt from the
		// current Series on each render of this component.
		builder.AddAttribute(2, "BodyTemplate", (RenderFragment)BuildCardBody);
		builder.CloseComponent();
	}

	private void BuildCardBody(RenderTreeBuilder builder)
	{
		builder.OpenElement(3, "div");
		builder.AddAttribute(4, "style", "display: flex; flex-direction: row; gap: 10px; flex-wrap: wrap;");

		// The slot picker appears for multi-cell views, or when no slot is chosen yet. In a
		// single-cell view that already has a slot, the picker is hidden, so the slot cannot be
		// changed here.
		if (DataView.Type == DataViewTypeDto.MultiCell || !Series.SourceSlotId.HasValue)
		{
			builder.OpenComponent<HxSelect<Guid?, DataViewSlotDto>>(5);
			builder.AddComponentParameter(6, "Label", "Data Source");
			builder.AddComponentParameter(7, "CssClass", "flex-grid-like-two-column");
			builder.AddComponentParameter(8, "Data", (IEnumerable<DataViewSlotDto>)DataView.Slots);
			builder.AddComponentParameter(9, "TextSelector", (Func<DataViewSlotDto, string>)(s => s.Name));
			builder.AddComponentParameter(10, "ValueSelector", (Func<DataViewSlotDto, Guid?>)(s => s.SlotId));
			builder.AddComponentParameter(11, "Nullable", (bool?)true);
			builder.AddComponentParameter(12, "NullText", "Select Data Source");
			builder.AddComponentParameter(13, "NullDataText", "Loading data sources...");
			builder.AddComponentParameter(14, "Value", Series.SourceSlotId);
			// The new id is stored before OnDataSourceChangedAsync runs, so the slot lookup there
			// finds the newly chosen slot.
			builder.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, async value =>
			{
				Series.SourceSlotId = value;
				await OnDataSourceChangedAsync();
			}));
			builder.AddComponentParameter(16, "ValueExpression", (Expression<Func<Guid?>>)(() => Series.SourceSlotId));
			builder.CloseComponent();
		}

		builder.OpenComponent<FileSelection>(17);
		builder.AddComponentParameter(18, "CssClass", "flex-grid-like-two-column");
		builder.AddComponentParameter(19, "DataView", DataView);
		builder.AddComponentParameter(20, "Series", Series);
		// FileSelection hands back a series object, and it replaces the Series reference as a
		// whole rather than copying fields into it.
		builder.AddComponentParameter(21, "SeriesChanged", EventCallback.Factory.Create<UpdateChartSeriesDto>(this, async value =>
		{
			Series = value;
			await OnStateChangedAsync();
		}));
		builder.CloseComponent();
		builder.AddMarkupContent(22, "\n\n\t\t\t");

		builder.OpenComponent<LabelSelection>(23);
		builder.AddComponentParameter(24, "CssClass", "flex-grid-like-two-column");
		// The label choices are the output fields of the chosen slot and file, and the list stays
		// empty until both are set.
		builder.AddComponentParameter(25, "LabelsDataSource", GetLabelsDataSourceFor(Series));
		builder.AddComponentParameter(26, "Label", "Data Tooltip / Lua Function Variables");
		builder.AddComponentParameter(27, "Labels", Series.LabelFields);
		builder.AddComponentParameter(28, "LabelsChanged", EventCallback.Factory.Create<ChartSeriesLabelDto[]>(this, async value =>
		{
			Series.LabelFields = value;
			await OnStateChangedAsync();
		}));
		builder.CloseComponent();
		builder.AddMarkupContent(29, "\n\n\t\t\t");

		builder.OpenComponent<SwitchableFieldSelection>(30);
		builder.AddComponentParameter(31, "CssClass", "flex-grid-like-one-column");
		builder.AddComponentParameter(32, "Label", "X");
		builder.AddComponentParameter(33, "Placeholder", "Select X");
		builder.AddComponentParameter(34, "LimitingField", GetLimitingXFieldFor(Series));
		builder.AddComponentParameter(35, "ScriptExecutionId", GetScriptExecutionIdForSeries(Series));
		builder.AddComponentParameter(36, "FileName", Series.SourceFileName);
		// The X editor gets the label fields plus the Y field's label, deduplicated by Distinct.
		// For example, labels [a, b] with Y field b give [a, b, b], which becomes [a, b].
		builder.AddComponentParameter(37, "Labels", Series.LabelFields.AppendIfNotNull(Series.YField?.ToLabel()).Distinct().ToArray());
		builder.AddComponentParameter(38, "OnRequiredFieldAdded", EventCallback.Factory.Create<SwitchableFieldSelection.MyOutputFieldDto>(this, OnRequiredFieldAddedAsync));
		builder.AddComponentParameter(39, "Field", Series.XField);
		// A change to X also goes through OnYFieldChangedAsync, so the Y-based recoloring check
		// runs again after X edits.
		builder.AddComponentParameter(40, "FieldChanged", EventCallback.Factory.Create<IChartSeriesFieldDto>(this, async value =>
		{
			Series.XField = value;
			await OnYFieldChangedAsync();
		}));
		builder.AddComponentParameter(41, "FieldExpression", (Expression<Func<IChartSeriesFieldDto>>)(() => Series.XField));
		builder.CloseComponent();
		builder.AddMarkupContent(42, "\n\n\t\t\t");

		builder.OpenComponent<SwitchableFieldSelection>(43);
		builder.AddComponentParameter(44, "CssClass", "flex-grid-like-one-column");
		builder.AddComponentParameter(45, "Label", "Y");
		builder.AddComponentParameter(46, "Placeholder", "Select Y");
		builder.AddComponentParameter(47, "LimitingField", GetLimitingYFieldFor(Series));
		builder.AddComponentParameter(48, "ScriptExecutionId", GetScriptExecutionIdForSeries(Series));
		builder.AddComponentParameter(49, "FileName", Series.SourceFileName);
		// The Y editor mirrors the X editor, taking the X field's label as the extra entry.
		builder.AddComponentParameter(50, "Labels", Series.LabelFields.AppendIfNotNull(Series.XField?.ToLabel()).Distinct().ToArray());
		builder.AddComponentParameter(51, "OnRequiredFieldAdded", EventCallback.Factory.Create<SwitchableFieldSelection.MyOutputFieldDto>(this, OnRequiredFieldAddedAsync));
		builder.AddComponentParameter(52, "Field", Series.YField);
		builder.AddComponentParameter(53, "FieldChanged", EventCallback.Factory.Create<IChartSeriesFieldDto>(this, async value =>
		{
			Series.YField = value;
			await OnYFieldChangedAsync();
		}));
		builder.AddComponentParameter(54, "FieldExpression", (Expression<Func<IChartSeriesFieldDto>>)(() => Series.YField));
		builder.CloseComponent();
		builder.AddMarkupContent(55, "\n\n\t\t\t");

		builder.OpenComponent<HxInputText>(56);
		builder.AddComponentParameter(57, "Label", "Name");
		builder.AddComponentParameter(58, "CssClass", "flex-grid-like-two-column");
		// The name placeholder shows the Y field's label suggestion, or nothing when no Y field is
		// set.
		builder.AddComponentParameter(59, "Placeholder", Series.YField?.LabelSuggestion ?? "");
		builder.AddComponentParameter(60, "Value", Series.Name);
		builder.AddComponentParameter(61, "ValueChanged", EventCallback.Factory.Create<string>(this, async value =>
		{
			Series.Name = value;
			await OnStateChangedAsync();
		}));
		builder.AddComponentParameter(62, "ValueExpression", (Expression<Func<string>>)(() => Series.Name));
		builder.CloseComponent();

		builder.CloseElement();
	}

	/// <summary>
	/// The lookup searches DataView.Slots, not ResolvedSlots. It yields null when no slot matches
	/// SourceSlotId or the slot has no script execution.
	/// </summary>
	private Guid? GetScriptExecutionIdForSeries(UpdateChartSeriesDto series)
	{
		var slot = DataView.Slots.FirstOrDefault(i=>i.SlotId==series.SourceSlotId);
		return slot?.ScriptExecution?.ScriptExecutionId;
	}

	private async Task OnStateChangedAsync()
	{
		await SeriesChanged.InvokeAsync(Series).ConfigureAwait(false);
	}

	/// <summary>
	/// The limit is taken from the first chart series' Y field. The result is null when the edited
	/// series compares equal to that first series, when there is no first series, or when it has no
	/// Y field. A database field gives its name and unit, and a formula field gives only its unit.
	/// Any other field type throws NotSupportedException.
	/// </summary>
	private LimitingFieldData GetLimitingYFieldFor(UpdateChartSeriesDto series)
	{
		var firstSeries = Chart.Series.FirstOrDefault();
		if (firstSeries == series || firstSeries is null || firstSeries.YField is null)
			return null; 
		
		var dbField = firstSeries.YField.As<ChartSeriesDatabaseFieldDto>();
		if (dbField != null)
			return new LimitingFieldData(dbField.Name, dbField.Unit);
		
		var formulaField = firstSeries.YField.As<ChartSeriesFormulaFieldDto>();
		if (formulaField != null)
			return new LimitingFieldData(null, formulaField.Unit);
		
		throw new NotSupportedException("Field is null or type is not supported");
	}
	
	/// <summary>
	/// Same rules as GetLimitingYFieldFor, applied to the first series' X field.
	/// </summary>
	private LimitingFieldData GetLimitingXFieldFor(UpdateChartSeriesDto series)
	{
		var firstSeries = Chart.Series.FirstOrDefault();
		if (firstSeries == series || firstSeries is null || firstSeries.XField is null)
			return null; 
		
		var dbField = firstSeries.XField.As<ChartSeriesDatabaseFieldDto>();
		if (dbField != null)
			return new LimitingFieldData(dbField.Name, dbField.Unit);
		
		var formulaField = firstSeries.XField.As<ChartSeriesFormulaFieldDto>();
		if (formulaField != null)
			return new LimitingFieldData(null, formulaField.Unit);
		
		throw new NotSupportedException("Field is null or type is not supported");
	}
	
	/// <summary>
	/// Recolors the line only when all of these hold: the Y field has a non-blank label suggestion,
	/// the view is single-cell, and the current line color is one of the automatic colors. In that
	/// case the new color comes from the label suggestion. A color outside the automatic set is
	/// left unchanged. SeriesChanged is raised either way.
	/// </summary>
	private async Task OnYFieldChangedAsync()
	{
		if (Series.YField != null 
		    && !Series.YField.LabelSuggestion.IsNullOrWhiteSpace() 
		    && DataView.Type == DataViewTypeDto.SingleCell
		    && SeriesColors.IsOneOfTheAutoColors(Series.Style?.LineColor))
		{
			Series.Style.LineColor = SeriesColors.GetSeriesColor(Series.YField.LabelSuggestion);
		}
		
		await OnStateChangedAsync().ConfigureAwait(false);
	}

	/// <summary>
	/// Two-step lookup: first the resolved slot matching SourceSlotId, then that slot's output
	/// matching SourceFileName. A miss at either step returns an empty array, never null.
	/// </summary>
	private OutputFieldDto[] GetLabelsDataSourceFor(UpdateChartSeriesDto series)
	{
		var resolvedSlot = DataView.ResolvedSlots.FirstOrDefault(i => i.SlotId == series.SourceSlotId);
		if (resolvedSlot == null)
			return [];
		
		var outputFile = resolvedSlot.Outputs.FirstOrDefault(i => i.FileName == series.SourceFileName);
		if (outputFile == null)
			return [];
		
		return outputFile.Fields;
	}

	/// <summary>
	/// In multi-cell views the chosen slot's line color is copied into the series style, but only
	/// when both the slot color and Series.Style exist. Single-cell views keep their color here.
	/// </summary>
	private async Task OnDataSourceChangedAsync()
	{
		if (DataView.Type == DataViewTypeDto.MultiCell)
		{
			var slot = DataView.Slots.FirstOrDefault(i => i.SlotId == Series.SourceSlotId);
			if (slot?.Style?.LineColor != null && Series.Style != null)
				Series.Style.LineColor = slot.Style.LineColor;
		}
		
		await OnStateChangedAsync().ConfigureAwait(false);
	}
	
	/// <summary>
	/// Adds the reported field as a label only if no existing label has the same field name, so
	/// repeated reports add it only once. The name must be among the outputs of the current slot
	/// and file, because First throws otherwise.
	/// </summary>
	private async Task OnRequiredFieldAddedAsync(SwitchableFieldSelection.MyOutputFieldDto arg)
	{
		var shouldAddLabel = Series.LabelFields.All(i => i.Field != arg.Name);
		
		if (shouldAddLabel)
		{
			var outputField = GetLabelsDataSourceFor(Series).First(i=>i.Name==arg.Name);
			// A new array is built: the existing labels keep their order and the new label goes
			// last.
			Series.LabelFields = [..Series.LabelFields, outputField.ToLabelDto()];
			// Only a re-render is requested here, and SeriesChanged is not raised, so the parent
			// learns of the added label with the next change callback.
			StateHasChanged();
		}
	}
}
