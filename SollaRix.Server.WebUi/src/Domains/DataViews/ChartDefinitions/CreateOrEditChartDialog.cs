/*
 * Blazor dialog that creates a new chart or edits an existing one for a data view, built by hand
 * in BuildRenderTree as a Series tab and a Chart Settings tab. OpenAsync first runs
 * SetLocalFieldsAsync, which reloads the data view from the server, turns the passed chart into an
 * update DTO held in _chart (or builds a fresh chart with one default series), adjusts its series
 * for the view type, and then shows the dialog. While the dialog is open, the toolbar, the example
 * menu and the selection editors change _chart and _selectedSeries, and the grid reads
 * _chart.Series through a delegate provider that is refreshed after each change. Apply validates
 * the form, derives axis units and formats from the first series in SaveAsync, sends a
 * CreateOrUpdateDataViewChartCommand, and closes the dialog only when the result carries no error.
 */
using System.Linq.Expressions;
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Experiments.Contract;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Guids;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions.Selections;
using SollaRix.Server.WebUi.Domains.ScriptExecutions.Charts.Units;
using SollaRix.Server.WebUi.Domains.ScriptExecutions;
using SollaRix.Server.WebUi.Extensions;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Controls.Grids;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using SollaRix.Server.WebUi.Shared.Dialogs;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Modals;
using SollaRix.Server.WebUi.Shared.Validations;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions;

public class CreateOrEditChartDialog : ComponentBase, IDialog<CreateOrEditChartDialog.CreateOrUpdateChartDialogParameters, bool>
{
	/// <summary>
	/// Filled by the reference capture in BuildRenderTree on first render. OpenAsync uses it to
	/// show the dialog and OnSaveAsync uses it to hide it, so neither works until the component has
	/// rendered once.
	/// </summary>
	private ElDialog<CreateOrUpdateChartDialogParameters, bool> _dialog = default!;
	/// <summary>
	/// Captured inside the EditForm. SaveAsync clears it and then loads the server's reason into
	/// it, so command errors appear in the ValidationSummary of both tabs.
	/// </summary>
	private CustomValidation? _customValidation;

	/// <summary>
	/// Null until SetLocalFieldsAsync loads it from the server. The dialog body renders nothing
	/// while it is null, and the null-forgiving accesses in the tab renderers rely on that guard.
	/// </summary>
	private DataViewDto? _dataView;
	/// <summary>
	/// The chart being edited. Checkbox bindings, the example setups and the add/delete handlers
	/// all mutate this object directly, and SaveAsync sends this same object in the command.
	/// </summary>
	private UpdateChartSettingsDto? _chart;
	/// <summary>
	/// Rows selected in the series grid. More than one selection switches the right-hand pane to
	/// the multi-series editors, and the delete button is enabled only when this array is
	/// non-empty.
	/// </summary>
	private UpdateChartSeriesDto[] _selectedSeries = Array.Empty<UpdateChartSeriesDto>();
	private bool _isNewChart;
	private EditForm? _editForm;
	/// <summary>
	/// Created in SetLocalFieldsAsync with a delegate that reads _chart.Series each time it is
	/// refreshed, so replacing the Series array becomes visible only after RefreshAsync runs.
	/// </summary>
	private DelegateElGridDataProvider<UpdateChartSeriesDto>? _seriesDataSource;

	[Inject]
	private IDialogService DialogService { get; set; } = default!;
	[Inject]
	private IServerConnection ServerConnection { get; set; } = default!;
	[Inject]
	private IJSRuntime JsRuntime { get; set; } = default!;

	public Guid DataViewId { get; set; }
	public Guid? ChartId { get; set; }
	/// <summary>
	/// May hold either a slot id or a script execution id. GetPrimarySlotForSingleCellReport tries
	/// to match it as a slot id first and as a script execution id second.
	/// </summary>
	public Guid? FocusOnScriptExecutionOrSlotId { get; set; }

	/// <summary>
	/// Sent unchanged as AddAfterChartId in SaveAsync's command, so the server can decide where the
	/// chart goes.
	/// </summary>
	public Guid? AfterChartId { get; set; }

	/// <summary>
	/// Sequence numbers are hand-assigned constants. Each call site must keep a fixed value that
	/// differs from the others in the same builder region so that Blazor's diff can match frames
	/// between renders.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<ElDialog<CreateOrUpdateChartDialogParameters, bool>>(0);
		builder.AddComponentParameter(1, "Centered", false);
		builder.AddComponentParameter(2, "Scrollable", true);
		builder.AddComponentParameter(3, "Size", ModalSize.Large);
		// The title is evaluated at render time, so it reflects the _isNewChart value that
		// SetLocalFieldsAsync set before ShowAsync.
		builder.AddComponentParameter(4, "Title", new Func<CreateOrUpdateChartDialogParameters, string>(_ => _isNewChart ? "Create Chart" : "Edit Chart"));
		builder.AddComponentParameter(5, "OnConfirmClick", EventCallback.Factory.Create<CreateOrUpdateChartDialogParameters>(this, OnSaveAsync));
		builder.AddComponentParameter(6, "ButtonText", "Apply");
		// The body ignores the dialog parameters and renders from the component's own fields,
		// which OpenAsync fills before showing the dialog.
		builder.AddAttribute(7, "BodyTemplate", (RenderFragment<CreateOrUpdateChartDialogParameters>)(_ => body =>
		{
			if (_dataView is null)
			{
				return;
			}

			body.OpenElement(8, "div");
			body.AddAttribute(9, "class", "position-main-todo-remove-ps");
			body.AddAttribute(10, "style", "display: flex; flex-direction: column; gap: 20px;");
			body.OpenComponent<EditForm>(11);
			// The form model is the data view, not the chart. EditContext.Validate in OnSaveAsync
			// therefore validates against _dataView, and errors about the chart come from
			// _customValidation.
			body.AddComponentParameter(12, "Model", _dataView);
			body.AddComponentParameter(13, "FormName", "ChartDefinitionForm");
			body.AddAttribute(14, "ChildContent", (RenderFragment<EditContext>)(context => form =>
			{
				form.OpenComponent<CustomValidation>(15);
				// The CustomValidation component is placed inside the EditForm so that it can add
				// messages to this form's EditContext.
				form.AddComponentReferenceCapture(16, value => _customValidation = (CustomValidation)value);
				form.CloseComponent();
				form.AddMarkupContent(17, "\n\n\n\t\t\t\t\t");
				form.OpenComponent<HxTabPanel>(18);
				form.AddComponentParameter(19, "InitialActiveTabId", "series");
				form.AddAttribute(20, "ChildContent", (RenderFragment)(tabs =>
				{
					tabs.OpenComponent<HxTab>(21);
					tabs.AddComponentParameter(22, "Id", "series");
					tabs.AddComponentParameter(23, "Title", "Series");
					tabs.AddAttribute(24, "Content", (RenderFragment)RenderSeriesTab);
					tabs.CloseComponent();
					tabs.AddMarkupContent(143, "\n\t\t\t\t\t\t");
					tabs.OpenComponent<HxTab>(144);
					tabs.AddComponentParameter(145, "Id", "settings");
					tabs.AddComponentParameter(146, "Title", "Chart Settings");
					tabs.AddAttribute(147, "Content", (RenderFragment)RenderSettingsTab);
					tabs.CloseComponent();
				}));
				form.CloseComponent();
			}));
			// Captures the EditForm so OnSaveAsync can call Validate on its EditContext.
			body.AddComponentReferenceCapture(221, value => _editForm = (EditForm)value);
			body.CloseComponent();
			body.CloseElement();
		}));
		builder.AddComponentReferenceCapture(222, value => _dialog = (ElDialog<CreateOrUpdateChartDialogParameters, bool>)value);
		builder.CloseComponent();
	}

	/// <summary>
	/// The layout depends on the view type. A SingleCell view gets a toolbar, a multi-select series
	/// grid and an editor pane. Any other type gets only one data source editor for a single
	/// series, which matches SetLocalFieldsAsync trimming those charts to one series.
	/// </summary>
	private void RenderSeriesTab(RenderTreeBuilder builder)
	{
		builder.OpenComponent<ValidationSummary>(25);
		builder.CloseComponent();

		// Called only from the dialog body after the _dataView null check, which makes the
		// null-forgiving operator hold.
		if (_dataView!.Type == DataViewTypeDto.SingleCell)
		{
			builder.OpenElement(26, "div");
			builder.AddAttribute(27, "class", "d-flex gap-2");
			builder.OpenElement(28, "div");
			builder.AddAttribute(29, "style", "min-width: 24rem;max-width: 24rem;");
			builder.OpenComponent<MicrosoftLikeToolbar>(30);
			builder.AddComponentParameter(31, "CssToolbar", "tiny");
			builder.AddAttribute(32, "ChildContent", (RenderFragment)RenderSeriesToolbar);
			builder.CloseComponent();
			builder.AddMarkupContent(78, "\n\n\t\t\t\t\t\t\t\t\t\t\t");
			builder.OpenComponent<ElGrid<UpdateChartSeriesDto>>(79);
			builder.AddComponentParameter(80, "Settings", new ElGridSettings { EnableMultiSelect = true, InitialPageSize = null });
			// Row keys come from the DTO's hash code turned into a deterministic Guid. Equal hash
			// codes give equal keys, so selection tracking follows whatever the DTO's GetHashCode
			// returns.
			builder.AddComponentParameter(81, "ItemKeySelector", new Func<UpdateChartSeriesDto, Guid>(dto => DeterministicGuid.ToDeterministicGuid(dto.GetHashCode().ToString(), null)));
			builder.AddComponentParameter(82, "DataProvider", (IElGridDataProvider<UpdateChartSeriesDto>?)_seriesDataSource);
			builder.AddComponentParameter(83, "SelectedItems", _selectedSeries);
			// Only the field is reassigned. The toolbar and the editor pane read _selectedSeries
			// on the next render, which this EventCallback triggers.
			builder.AddComponentParameter(84, "SelectedItemsChanged", EventCallback.Factory.Create<UpdateChartSeriesDto[]>(this, value => _selectedSeries = value));
			builder.AddAttribute(85, "TableHeadTemplate", (RenderFragment)(head =>
			{
				head.AddMarkupContent(86, "<th></th>\n\t\t\t\t\t\t\t\t\t\t\t\t\t");
				head.AddMarkupContent(87, "<th>Series</th>");
			}));
			builder.AddAttribute(88, "TableRowTemplate", (RenderFragment<UpdateChartSeriesDto>)RenderSeriesRow);
			builder.CloseComponent();
			builder.CloseElement();
			builder.AddMarkupContent(106, "\n\t\t\t\t\t\t\t\t\t\t");
			builder.OpenElement(107, "div");
			// With two or more rows selected, the multi editors receive the whole selection. Their
			// SeriesChanged handler replaces _selectedSeries and refreshes the grid.
			if (_selectedSeries.Length > 1)
			{
				builder.OpenElement(108, "div");
				builder.AddAttribute(109, "class", "d-flex flex-column gap-1");
				builder.OpenComponent<MultipleChartSeriesDataSourceSelection>(110);
				builder.AddComponentParameter(111, "DataView", _dataView);
				builder.AddComponentParameter(112, "Chart", _chart);
				builder.AddComponentParameter(113, "Series", _selectedSeries);
				builder.AddComponentParameter(114, "SeriesChanged", EventCallback.Factory.Create<UpdateChartSeriesDto[]>(this, value =>
				{
					_selectedSeries = value;
					return OnSeriesChangedAsync();
				}));
				builder.CloseComponent();
				builder.AddMarkupContent(115, "\n\n\t\t\t\t\t\t\t\t\t\t\t\t\t");
				builder.OpenComponent<MultipleChartSeriesStyleSelection>(116);
				builder.AddComponentParameter(117, "DataView", _dataView);
				builder.AddComponentParameter(118, "Series", _selectedSeries);
				builder.AddComponentParameter(119, "SeriesChanged", EventCallback.Factory.Create<UpdateChartSeriesDto[]>(this, value =>
				{
					_selectedSeries = value;
					return OnSeriesChangedAsync();
				}));
				builder.CloseComponent();
				builder.CloseElement();
			}
			else
			{
				// With nothing selected, for example after the selected rows were deleted, the
				// editor falls back to the chart's first series. With no series at all, no editor
				// is rendered.
				var series = _selectedSeries.FirstOrDefault() ?? _chart?.Series.FirstOrDefault();
				if (series != null)
				{
					builder.OpenElement(120, "div");
					builder.AddAttribute(121, "class", "d-flex flex-column gap-1");
					builder.OpenComponent<ChartSeriesDataSourceSelection>(122);
					builder.AddComponentParameter(123, "DataView", _dataView);
					builder.AddComponentParameter(124, "Chart", _chart);
					builder.AddComponentParameter(125, "Series", series);
					builder.AddComponentParameter(126, "SeriesChanged", EventCallback.Factory.Create<UpdateChartSeriesDto>(this, value =>
					{
						series = value;
						return OnSeriesChangedAsync();
					}));
					builder.CloseComponent();
					builder.AddMarkupContent(127, "\n\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t");
					builder.OpenComponent<ChartSeriesStyleSelection>(128);
					builder.AddComponentParameter(129, "DataView", _dataView);
					builder.AddComponentParameter(130, "Series", series);
					builder.AddComponentParameter(131, "SeriesChanged", EventCallback.Factory.Create<UpdateChartSeriesDto>(this, value =>
					{
						series = value;
						return OnSeriesChangedAsync();
					}));
					builder.CloseComponent();
					builder.CloseElement();
				}
			}
			builder.CloseElement();
			builder.CloseElement();
			return;
		}

		builder.OpenElement(132, "div");
		builder.AddAttribute(133, "class", "d-flex gap-2 p-2");
		builder.OpenElement(134, "div");
		builder.AddAttribute(135, "class", "flex-grow-1 d-flex");
		// Same fallback as the SingleCell branch: the first selected series, otherwise the chart's
		// first series, otherwise no editor.
		var singleSeries = _selectedSeries.FirstOrDefault() ?? _chart?.Series.FirstOrDefault();
		if (singleSeries != null)
		{
			builder.OpenElement(136, "div");
			builder.AddAttribute(137, "class", "flex-grow-1 d-flex flex-column gap-1");
			builder.OpenComponent<ChartSeriesDataSourceSelection>(138);
			builder.AddComponentParameter(139, "DataView", _dataView);
			builder.AddComponentParameter(140, "Chart", _chart);
			builder.AddComponentParameter(141, "Series", singleSeries);
			builder.AddComponentParameter(142, "SeriesChanged", EventCallback.Factory.Create<UpdateChartSeriesDto>(this, value =>
			{
				singleSeries = value;
				return OnSeriesChangedAsync();
			}));
			builder.CloseComponent();
			builder.CloseElement();
		}
		builder.CloseElement();
		builder.CloseElement();
	}

	private void RenderSeriesToolbar(RenderTreeBuilder builder)
	{
		builder.OpenComponent<HxButton>(33);
		builder.AddComponentParameter(34, "Icon", (IconBase)FontAwesomeIcon.SquarePlus);
		builder.AddComponentParameter(35, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddSeriesAsync));
		builder.CloseComponent();
		builder.AddMarkupContent(36, "\n\n\t\t\t\t\t\t\t\t\t\t\t\t");
		builder.OpenComponent<HxButton>(37);
		builder.AddComponentParameter(38, "Icon", (IconBase)FontAwesomeIcon.TrashCan);
		// Delete is enabled only while at least one grid row is selected.
		builder.AddComponentParameter(39, "Enabled", (bool?)_selectedSeries.Any());
		// The lambda reads _selectedSeries when clicked, so it deletes the current selection and
		// not the selection at render time.
		builder.AddComponentParameter(40, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleDeleteClickAsync(_selectedSeries)));
		builder.CloseComponent();
		builder.AddMarkupContent(41, "\n\n\t\t\t\t\t\t\t\t\t\t\t\t");
		builder.OpenComponent<HxDropdownButtonGroup>(42);
		builder.AddAttribute(43, "ChildContent", (RenderFragment)(group =>
		{
			group.OpenComponent<HxDropdownToggleButton>(44);
			group.AddComponentParameter(45, "Icon", (IconBase)FontAwesomeIcon.ChartLine);
			group.AddComponentParameter(46, "Text", "Examples");
			group.AddComponentParameter(47, "Color", (ThemeColor?)ThemeColor.None);
			group.CloseComponent();
			group.AddMarkupContent(48, "\n\t\t\t\t\t\t\t\t\t\t\t\t\t");
			group.OpenComponent<HxDropdownMenu>(49);
			group.AddAttribute(50, "ChildContent", (RenderFragment)(menu =>
			{
				menu.OpenComponent<HxDropdownItemNavLink>(51);
				// Each example item calls a ChartExamples setup that rewrites _chart in place
				// using the slots from GetSlotsForSpecialCharts, then refreshes the grid.
				menu.AddComponentParameter(52, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SetupNyquist));
				menu.AddAttribute(53, "ChildContent", (RenderFragment)(item =>
				{
					item.OpenComponent<HxIcon>(54);
					item.AddComponentParameter(55, "Icon", (IconBase)FontAwesomeIcon.ChartLine);
					item.CloseComponent();
					item.AddMarkupContent(56, "\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tNyquist\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t");
				}));
				menu.CloseComponent();
				menu.AddMarkupContent(57, "\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t");
				menu.OpenComponent<HxDropdownItemNavLink>(58);
				menu.AddComponentParameter(59, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SetupBodeZ));
				menu.AddAttribute(60, "ChildContent", (RenderFragment)(item =>
				{
					item.OpenComponent<HxIcon>(61);
					item.AddComponentParameter(62, "Icon", (IconBase)FontAwesomeIcon.ChartLine);
					item.CloseComponent();
					item.AddMarkupContent(63, "\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tBode Z\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t");
				}));
				menu.CloseComponent();
				menu.AddMarkupContent(64, "\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t");
				menu.OpenComponent<HxDropdownItemNavLink>(65);
				menu.AddComponentParameter(66, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SetupBodePhi));
				menu.AddAttribute(67, "ChildContent", (RenderFragment)(item =>
				{
					item.OpenComponent<HxIcon>(68);
					item.AddComponentParameter(69, "Icon", (IconBase)FontAwesomeIcon.ChartLine);
					item.CloseComponent();
					item.AddMarkupContent(70, "\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tBode phi\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t");
				}));
				menu.CloseComponent();
				menu.AddMarkupContent(71, "\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t");
				menu.OpenComponent<HxDropdownItemNavLink>(72);
				menu.AddComponentParameter(73, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SetupChargeDischargeVsCapacity));
				menu.AddAttribute(74, "ChildContent", (RenderFragment)(item =>
				{
					item.OpenComponent<HxIcon>(75);
					item.AddComponentParameter(76, "Icon", (IconBase)FontAwesomeIcon.ChartLine);
					item.CloseComponent();
					item.AddMarkupContent(77, "\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tCharge/Discharge vs Capacity\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t");
				}));
				menu.CloseComponent();
			}));
			group.CloseComponent();
		}));
		builder.CloseComponent();
	}

	/// <summary>
	/// Renders one grid row: a line sample built from the resolved color and dash array, and the
	/// series name with an optional x-field suffix.
	/// </summary>
	private RenderFragment RenderSeriesRow(UpdateChartSeriesDto series) => row =>
	{
		row.OpenComponent<ElGridCell>(89);
		row.AddComponentParameter(90, "ResponsiveLabel", "Line");
		row.AddComponentParameter(91, "CssClass", "align-middle w-25");
		row.AddAttribute(92, "ChildContent", (RenderFragment)(cell =>
		{
			// Falls back to "black" when no color can be resolved for this series in the chart and
			// view.
			var lineColor = _dataView!.GetResolvedLineColor(_chart, series)?.ToHexColorCode() ?? "black";
			var dashArray = _dataView.GetStorkeArray(_chart, series);
			cell.OpenComponent<ChartSeriesIdentification>(93);
			cell.AddComponentParameter(94, "LineColor", lineColor);
			cell.AddComponentParameter(95, "DashArray", dashArray);
			cell.AddComponentParameter(96, "LineType", series.Style?.LineType);
			cell.AddComponentParameter(97, "MarkerType", series.Style?.MarkerType);
			cell.CloseComponent();
		}));
		row.CloseComponent();
		row.AddMarkupContent(98, "\n\t\t\t\t\t\t\t\t\t\t\t\t\t");
		row.OpenComponent<ElGridCell>(99);
		row.AddComponentParameter(100, "ResponsiveLabel", "Series");
		row.AddAttribute(101, "ChildContent", (RenderFragment)(cell =>
		{
			// A blank or whitespace Name is replaced by the default name computed from the series,
			// the chart and the data view.
			cell.AddContent(102, series.Name.OrIfNullOrWhiteSpace(SollaRix.Server.Domain.Measurements.Contract.DataViews.ChartExtensions.GetDefaultSeriesName(series, _chart, _dataView)));
			// The " vs. x" suffix appears only when the chart's series use more than one distinct
			// x label. For example, series with x labels "t", "t" and "Q" give two distinct
			// values, so each row shows its own x label. If every series uses "t", no suffix
			// appears. A missing label counts as "" in this check and displays as "-".
			if (_chart?.Series.Select(s => s.XField?.LabelSuggestion ?? "").Distinct().Count() > 1)
			{
				cell.OpenElement(103, "span");
				cell.AddContent(104, " vs. ");
				cell.AddContent(105, series.XField?.LabelSuggestion ?? "-");
				cell.CloseElement();
			}
		}));
		row.CloseComponent();
	};

	/// <summary>
	/// Each checkbox binds straight to _chart or to one of its axis objects, so edits take effect
	/// immediately and are not applied only on Apply.
	/// </summary>
	private void RenderSettingsTab(RenderTreeBuilder builder)
	{
		builder.OpenComponent<ValidationSummary>(148);
		builder.CloseComponent();
		builder.AddMarkupContent(149, "\n\n\t\t\t\t\t\t\t\t");
		builder.OpenElement(150, "div");
		builder.AddAttribute(151, "style", "display: flex");
		builder.AddAttribute(152, "class", "m-2 mb-5");

		builder.OpenElement(153, "div");
		builder.AddAttribute(154, "style", "flex-grow: 0; min-width: 200px;");
		builder.AddMarkupContent(155, "<h5>General</h5>\n\t\t\t\t\t\t\t\t\t\t");
		builder.OpenComponent<HxCheckbox>(156);
		builder.AddComponentParameter(157, "Text", "Aspect Ratio 1:1");
		// The single null-forgiving access covers the rest of the method. _chart is always set by
		// SetLocalFieldsAsync before the body can render.
		builder.AddComponentParameter(158, "Value", _chart!.AspectRatioOneToOne);
		builder.AddComponentParameter(159, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _chart!.AspectRatioOneToOne = value));
		builder.AddComponentParameter(160, "ValueExpression", (Expression<Func<bool>>)(() => _chart!.AspectRatioOneToOne));
		builder.CloseComponent();
		builder.AddMarkupContent(161, "\n\t\t\t\t\t\t\t\t\t\t");
		builder.OpenComponent<HxCheckbox>(162);
		builder.AddComponentParameter(163, "Text", "Show x = 0");
		builder.AddComponentParameter(164, "Value", _chart.ShowXZero);
		builder.AddComponentParameter(165, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _chart!.ShowXZero = value));
		builder.AddComponentParameter(166, "ValueExpression", (Expression<Func<bool>>)(() => _chart!.ShowXZero));
		builder.CloseComponent();
		builder.AddMarkupContent(167, "\n\t\t\t\t\t\t\t\t\t\t");
		builder.OpenComponent<HxCheckbox>(168);
		builder.AddComponentParameter(169, "Text", "Show y = 0");
		builder.AddComponentParameter(170, "Value", _chart.ShowYZero);
		builder.AddComponentParameter(171, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _chart!.ShowYZero = value));
		builder.AddComponentParameter(172, "ValueExpression", (Expression<Func<bool>>)(() => _chart!.ShowYZero));
		builder.CloseComponent();
		builder.CloseElement();
		builder.AddMarkupContent(173, "\n\n\t\t\t\t\t\t\t\t\t");

		builder.OpenElement(174, "div");
		builder.AddAttribute(175, "style", "flex-grow: 0; min-width: 200px;");
		builder.AddMarkupContent(176, "<h5>X-Axis</h5>");
		// Only the first x axis is editable here. SaveAsync later requires exactly one x axis
		// through Single.
		var xAxis = _chart.XAxes.FirstOrDefault();
		if (xAxis != null)
		{
			builder.OpenComponent<HxCheckbox>(177);
			builder.AddComponentParameter(178, "Text", "log|x|");
			builder.AddComponentParameter(179, "Value", xAxis.Log);
			builder.AddComponentParameter(180, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => xAxis.Log = value));
			builder.AddComponentParameter(181, "ValueExpression", (Expression<Func<bool>>)(() => xAxis.Log));
			builder.CloseComponent();
			builder.AddMarkupContent(182, "\n\t\t\t\t\t\t\t\t\t\t\t");
			builder.OpenComponent<HxCheckbox>(183);
			builder.AddComponentParameter(184, "Text", "|x|");
			builder.AddComponentParameter(185, "Value", xAxis.Absolute);
			builder.AddComponentParameter(186, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => xAxis.Absolute = value));
			builder.AddComponentParameter(187, "ValueExpression", (Expression<Func<bool>>)(() => xAxis.Absolute));
			builder.CloseComponent();
			builder.AddMarkupContent(188, "\n\t\t\t\t\t\t\t\t\t\t\t");
			builder.OpenComponent<HxCheckbox>(189);
			builder.AddComponentParameter(190, "Text", "Invert x");
			builder.AddComponentParameter(191, "Value", xAxis.Invert);
			builder.AddComponentParameter(192, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => xAxis.Invert = value));
			builder.AddComponentParameter(193, "ValueExpression", (Expression<Func<bool>>)(() => xAxis.Invert));
			builder.CloseComponent();
		}
		builder.CloseElement();
		builder.AddMarkupContent(194, "\n\n\t\t\t\t\t\t\t\t\t");

		builder.OpenElement(195, "div");
		builder.AddAttribute(196, "style", "flex-grow: 0; min-width: 200px;");
		builder.AddMarkupContent(197, "<h5>Y-Axis</h5>");
		// Only the first y axis is editable, mirroring the x axis handling and SaveAsync's Single
		// call.
		var yAxis = _chart.YAxes.FirstOrDefault();
		if (yAxis != null)
		{
			builder.OpenComponent<HxCheckbox>(198);
			builder.AddComponentParameter(199, "Text", "log|y|");
			builder.AddComponentParameter(200, "Value", yAxis.Log);
			builder.AddComponentParameter(201, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => yAxis.Log = value));
			builder.AddComponentParameter(202, "ValueExpression", (Expression<Func<bool>>)(() => yAxis.Log));
			builder.CloseComponent();
			builder.AddMarkupContent(203, "\n\t\t\t\t\t\t\t\t\t\t\t");
			builder.OpenComponent<HxCheckbox>(204);
			builder.AddComponentParameter(205, "Text", "|y|");
			builder.AddComponentParameter(206, "Value", yAxis.Absolute);
			builder.AddComponentParameter(207, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => yAxis.Absolute = value));
			builder.AddComponentParameter(208, "ValueExpression", (Expression<Func<bool>>)(() => yAxis.Absolute));
			builder.CloseComponent();
			builder.AddMarkupContent(209, "\n\t\t\t\t\t\t\t\t\t\t\t");
			builder.OpenComponent<HxCheckbox>(210);
			builder.AddComponentParameter(211, "Text", "Invert y");
			builder.AddComponentParameter(212, "Value", yAxis.Invert);
			builder.AddComponentParameter(213, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => yAxis.Invert = value));
			builder.AddComponentParameter(214, "ValueExpression", (Expression<Func<bool>>)(() => yAxis.Invert));
			builder.CloseComponent();
		}
		builder.CloseElement();
		builder.CloseElement();

		// Shown only for the max-points limitation type. SetLocalFieldsAsync assigns one with Max
		// 100000 whenever the chart has no limitation, so a new chart always shows this input.
		if (_chart.DataPointLimitation is MaxDataPointLimitationDto max)
		{
			builder.OpenElement(215, "div");
			builder.OpenComponent<HxInputNumber<int>>(216);
			builder.AddComponentParameter(217, "Label", "Max data points");
			builder.AddComponentParameter(218, "Value", max.Max);
			builder.AddComponentParameter(219, "ValueChanged", EventCallback.Factory.Create<int>(this, value => max.Max = value));
			builder.AddComponentParameter(220, "ValueExpression", (Expression<Func<int>>)(() => max.Max));
			builder.CloseComponent();
			builder.CloseElement();
		}
	}

	/// <summary>
	/// Registration waits until after the first render because the _dialog reference capture only
	/// runs then, and OpenAsync needs it.
	/// </summary>
	protected override void OnAfterRender(bool firstRender)
	{
		base.OnAfterRender(firstRender);

		if (firstRender)
		{
			// Register to dialog service for showing app-wide dialog window
			DialogService.RegisterDialog(this);
		}
	}

	/// <summary>
	/// Fields are loaded before ShowAsync so that the first render of the body already has the data
	/// view and chart. The returned Value is always true, and only Successful reflects the dialog's
	/// result.
	/// </summary>
	public async Task<IElDialogResult<bool>> OpenAsync(CreateOrUpdateChartDialogParameters request)
	{
		await SetLocalFieldsAsync(request).ConfigureAwait(false);

		DialogResult<bool> dialogResult = await _dialog.ShowAsync(request).ConfigureAwait(false);

		return new ElDialogResult<bool> { Successful = dialogResult.Successful, Value = true };
	}

	/// <summary>
	/// Prepares all editing state for one opening of the dialog. Running it again on the next
	/// OpenAsync replaces the chart, selection and grid provider.
	/// </summary>
	private async Task SetLocalFieldsAsync(CreateOrUpdateChartDialogParameters parameters)
	{
		// Reloads the data view by id rather than using the passed DTO, so the editors get the
		// server's current slots and resolved outputs. A failed query throws and the dialog is not
		// shown.
		Result<DataViewDto> getResult = await ServerConnection.QueryAsync(new GetDataViewQuery { DataViewId = parameters.DataView.Id }).ConfigureAwait(false);
		getResult.ThrowOnError("Loading data view for chart edit dialog failed");
		_dataView = getResult.Value;

		// A null Chart parameter means create mode. That choice drives the dialog title and the
		// default chart built below.
		_chart = parameters.Chart?.ToUpdateDto();
		_isNewChart = parameters.Chart == null;

		FocusOnScriptExecutionOrSlotId = parameters.FocusOnScriptExecutionOrSlotId;
		AfterChartId = parameters.AfterChartId;

		// The delegate closes over the field, not the current chart, so it always lists the Series
		// array of whatever _chart holds at refresh time and returns an empty list while _chart is
		// null.
		_seriesDataSource = new DelegateElGridDataProvider<UpdateChartSeriesDto>(() => _chart?.Series.ToList() ?? new List<UpdateChartSeriesDto>());

		if (_chart == null)
		{
			// A new chart starts with one X axis and one Y axis whose unit, type and format are
			// empty. SaveAsync fills them from the first series, because an empty format triggers
			// the format lookup there.
			_chart = new UpdateChartSettingsDto
			{
				Id = Guid.NewGuid(),
				YAxes = new[]
				{
					new ChartAxisDto
					{
						ResolvedName = "Y",
						Unit = string.Empty,
						DataType = string.Empty,
						Format = string.Empty
					}
				},
				XAxes = new[]
				{
					new ChartAxisDto
					{
						ResolvedName = "X",
						Unit = string.Empty,
						DataType = string.Empty,
						Format = string.Empty
					}
				},
			};
			// AddSeriesAsync appends the default series to _chart.Series. With no existing series
			// it takes the last branch of that method, so a new chart never reaches the First call
			// below with an empty array.
			var newSeries = await AddSeriesAsync().ConfigureAwait(false);
		}

		var chart = _chart;
		// Every chart leaves this method with a data point limitation, defaulting to 100000
		// points.
		chart.DataPointLimitation ??= new MaxDataPointLimitationDto() { Max = 100_000 };

		if (_dataView?.Type == DataViewTypeDto.SingleCell)
		{
			var primarySlot = GetPrimarySlotForSingleCellReport();
			// This rewrites every series of the edited chart so that all of them point at the
			// primary slot.
			foreach (var c in new[] { _chart })
			{
				foreach (var s in c.Series)
				{
					s.SourceSlotId = primarySlot.SlotId;
				}
			}
		}
		else
		{
			// Charts in other view types keep only their first series. First throws if an existing
			// chart has no series.
			_chart.Series = new[] { _chart.Series.First() };
		}

		// Preselects the first series, so the editor pane opens on it.
		_selectedSeries = _chart.Series.Take(1).ToArray();

		// Forces a render so the body, guarded on _dataView, appears with the loaded data.
		StateHasChanged();
	}

	/// <summary>
	/// Picks the slot in three steps: the slot whose id equals the focus id, then the slot whose
	/// script execution id equals it, then the first slot. First throws when the data view has no
	/// slots.
	/// </summary>
	private DataViewSlotDto GetPrimarySlotForSingleCellReport()
	{
		return
			_dataView.Slots.FirstOrDefault(i =>
			{
				var s = i.SlotId;
				var focusId = FocusOnScriptExecutionOrSlotId;
				// A null focus id matches no slot in this first step.
				if (!focusId.HasValue) return false;
				return s == focusId.GetValueOrDefault();
			}) ??
			_dataView.Slots.FirstOrDefault(i => i.ScriptExecution?.ScriptExecutionId == FocusOnScriptExecutionOrSlotId) ??
			_dataView.Slots.First();
	}

	/// <summary>
	/// Toolbar handler. It adds a series and makes it the only selected row, so the editor pane
	/// switches to the new series.
	/// </summary>
	private async Task OnAddSeriesAsync()
	{
		if (_dataView is null) throw new NullReferenceException(nameof(_dataView));

		var newSeries = await AddSeriesAsync().ConfigureAwait(false);
		_selectedSeries = new[] { newSeries };
	}

	/// <summary>
	/// Builds a new series from the chart's current state, appends it, refreshes the grid and
	/// scrolls to the last series element. Callers must have loaded _dataView and _chart.
	/// SetLocalFieldsAsync calls this method before it adjusts the slot ids.
	/// </summary>
	private async Task<UpdateChartSeriesDto> AddSeriesAsync()
	{
		var newSeries = new UpdateChartSeriesDto
		{
			Style = new ChartSeriesStyleDto
			{
				LineType = ChartSeriesLineTypeDto.Auto,
				MarkerType = ChartSeriesMarkerTypeDto.Point,
				AutoMarker = true,
			},
			LabelFields = Array.Empty<ChartSeriesLabelDto>()
		};

		// For SingleCell the new series goes to the focused slot. For other types it goes to the
		// first slot that no existing series uses, which is null when every slot is taken.
		var primarySlot = _dataView!.Type == DataViewTypeDto.SingleCell
			? GetPrimarySlotForSingleCellReport()
			: _dataView.Slots.FirstOrDefault(i => _chart!.Series.All(series => series.SourceSlotId != i.SlotId));

		// The slot of the last series, used only as a color fallback below.
		var lastSlot = _dataView.Slots.FirstOrDefault(i => i.SlotId == _chart!.Series.LastOrDefault()?.SourceSlotId);
		ChartSeriesColorDto? lastColor = null;
		if (_dataView.Type == DataViewTypeDto.MultiCell)
		{
			// Only MultiCell views inherit a color from a slot style: the target slot's color
			// first, otherwise the last series' slot color. In other view types lastColor stays
			// null and the color comes from the y field.
			lastColor = primarySlot?.Style?.LineColor ?? lastSlot?.Style?.LineColor;
		}

		var lastExistingSeries = _chart!.Series.LastOrDefault();

		// MultiCell with a free slot copies the last series' file and fields onto the new slot,
		// giving the same plot for another cell. When no slot is free, primarySlot is null and the
		// next branch applies instead.
		if (_dataView.Type == DataViewTypeDto.MultiCell && lastExistingSeries is not null && primarySlot is not null)
		{
			newSeries.SourceSlotId = primarySlot.SlotId;
			newSeries.SourceFileName = lastExistingSeries.SourceFileName;
			// Fields are cloned through JSON so that editing the new series does not change the
			// field objects of the last series.
			newSeries.XField = lastExistingSeries.XField.CloneUsingJson();
			newSeries.YField = lastExistingSeries.YField.CloneUsingJson();

			newSeries.Style.LineColor = lastColor ?? ChartLineColorConstants.GetNextFreeColor(_chart);
			newSeries.Style.LineType = lastExistingSeries.Style?.LineType;
		}
		else if (lastExistingSeries is not null)
		{
			newSeries.SourceSlotId = lastExistingSeries.SourceSlotId;
			newSeries.SourceFileName = lastExistingSeries.SourceFileName;
			newSeries.XField = lastExistingSeries.XField.CloneUsingJson();

			// Collects the y fields already plotted from the same slot and output file, so the
			// next pick avoids repeating one.
			var usedYFields = _chart.Series.Where(i => i.SourceSlotId == newSeries.SourceSlotId && i.SourceFileName == newSeries.SourceFileName)
				.Select(i => i.YField).ToArray();
			var usedSlots = _dataView.ResolvedSlots.Where(i => i.SlotId == newSeries.SourceSlotId).SelectMany(i => i.Outputs).Where(i => i.FileName == newSeries.SourceFileName).ToArray();
			// The first used y label fixes the unit. For example, with V12 already used, unit V,
			// and fields t (s), V12 (V), V34 (V) and I (A), the candidates are V12 and V34.
			// Removing used names leaves V34. With no used y field every field is a candidate, and
			// with none left YField becomes Empty.
			var usedFieldExample = usedSlots.SelectMany(i => i.Fields).FirstOrDefault(i => i.Name == usedYFields.FirstOrDefault()?.LabelSuggestion);
			var usedField = (
					from slot in usedSlots
					from field in slot.Fields
					where usedFieldExample is null || field.Unit == usedFieldExample.Unit
					select field
				).ExceptBy(usedYFields.Select(i => i?.LabelSuggestion), i => i.Name)
				.FirstOrDefault();

			newSeries.YField = usedField?.ToField() ?? ChartSeriesDatabaseFieldDto.Empty;

			// Without a slot color, the color is derived from the chosen y field's label.
			newSeries.Style.LineColor = lastColor ?? SeriesColors.GetSeriesColor(newSeries.YField.LabelSuggestion);
			newSeries.Style.LineType = lastExistingSeries.Style?.LineType;
		}
		else
		{
			// First series of an empty chart: the first resolved slot's "Output.txt" output, with
			// x "t" and y "V12" when those fields exist and Empty otherwise.
			var slot = _dataView.ResolvedSlots.FirstOrDefault();
			var slotOutput = slot?.Outputs.FirstOrDefault(i => i.FileName == "Output.txt");
			newSeries.SourceSlotId = slot?.SlotId;
			newSeries.SourceFileName = slotOutput?.FileName ?? string.Empty;
			newSeries.XField = slotOutput?.Fields.FirstOrDefault(i => i.Name == "t")?.ToField() ?? ChartSeriesDatabaseFieldDto.Empty;
			newSeries.YField = slotOutput?.Fields.FirstOrDefault(i => i.Name == "V12")?.ToField() ?? ChartSeriesDatabaseFieldDto.Empty;

			newSeries.Style.LineColor = lastColor ?? SeriesColors.GetSeriesColor(newSeries.YField.LabelSuggestion);
			newSeries.Style.LineType = ChartSeriesLineTypeDto.SimpleDashedLine;
		}

		// Replaces the array instead of mutating it, and the grid provider reads the new array on
		// the refresh that follows.
		_chart.Series = _chart.Series.Append(newSeries).ToArray();

		await OnSeriesChangedAsync().ConfigureAwait(false);

		// Scrolls the last child of the series definitions container into view so that the added
		// series is visible.
		await JsRuntime.ScrollToAsync(".chart-series-definitions > :last-child").ConfigureAwait(false);

		return newSeries;
	}

	private async Task HandleDeleteClickAsync(UpdateChartSeriesDto[] series)
	{
		if (_chart == null) throw new NullReferenceException(nameof(_dataView));

		// Removes every series equal to one in the passed selection. The selection array itself is
		// left as it is.
		_chart.Series = _chart.Series.Except(series).ToArray();

		await OnSeriesChangedAsync().ConfigureAwait(false);
		await Task.CompletedTask.ConfigureAwait(false);
	}

	/// <summary>
	/// Apply handler. If form validation fails, or the save returns an error, the method returns
	/// with the dialog still open, and any server errors are shown through _customValidation.
	/// </summary>
	private async Task OnSaveAsync()
	{
		if (_dataView is null) throw new NullReferenceException(nameof(_dataView));

		// Validates against the EditForm's context, whose model is _dataView. The reference exists
		// only after the body has rendered.
		var valid = _editForm!.EditContext!.Validate();
		if (!valid)
		{
			return;
		}

		var saveResult = await SaveAsync().ConfigureAwait(false);
		if (!saveResult.HasErrorForCompatibility())
		{
			await _dialog.HideAsync(result: true).ConfigureAwait(false);
		}
	}

	/// <summary>
	/// Normalizes the chart before sending it. The first series alone determines both axis units
	/// and data types, and every series is marked initially visible.
	/// </summary>
	private async Task<ICommandResultDto> SaveAsync()
	{
		_customValidation?.ClearErrors();

		var firstSeries = _chart!.Series.FirstOrDefault();
		// Looks up the first series' resolved slot, output file and x/y fields by name, so the
		// field types can be read from the actual output.
		var usedSlot = _dataView!.ResolvedSlots.FirstOrDefault(i => i.SlotId == firstSeries?.SourceSlotId);
		var usedOutput = usedSlot?.Outputs.FirstOrDefault(i => i.FileName == firstSeries?.SourceFileName);
		var usedXField = usedOutput?.Fields.FirstOrDefault(i => i.Name == firstSeries?.XField?.As<ChartSeriesDatabaseFieldDto>()?.Name);
		var usedYField = usedOutput?.Fields.FirstOrDefault(i => i.Name == firstSeries?.YField?.As<ChartSeriesDatabaseFieldDto>()?.Name);

		// Single throws unless the chart has exactly one x axis.
		var xAxis = _chart.XAxes.Single();
		if (xAxis != null)
		{
			var oldXAxisUnit = xAxis.Unit;
			// A missing or blank field unit becomes "1".
			xAxis.Unit = firstSeries?.XField?.Unit.OrIfNullOrWhiteSpace("1") ?? "1";
			xAxis.DataType = usedXField?.Type ?? "decimal";
			// The format is recomputed only when the unit changed or no format exists, so a format
			// the user chose survives while the unit stays the same. For example, if the unit
			// changes from "1" to "s", the format becomes the first known format for ("decimal",
			// "s"), or "s" itself when none is known.
			if (xAxis.Unit != oldXAxisUnit || xAxis.Format.IsNullOrWhiteSpace())
			{
				xAxis.Format = KnownUnits.GetUnitFormats(xAxis.DataType, xAxis.Unit)?.FirstOrDefault()?.Name ?? xAxis.Unit;
			}
		}

		// Single throws unless the chart has exactly one y axis, and the y axis follows the same
		// unit, type and format rules as the x axis.
		var yAxis = _chart.YAxes.Single();
		if (yAxis != null)
		{
			var oldYAxisUnit = yAxis.Unit;
			yAxis.Unit = firstSeries?.YField?.Unit.OrIfNullOrWhiteSpace("1") ?? "1";
			yAxis.DataType = usedYField?.Type ?? "decimal";
			if (yAxis.Unit != oldYAxisUnit || yAxis.Format.IsNullOrWhiteSpace())
			{
				yAxis.Format = KnownUnits.GetUnitFormats(yAxis.DataType, yAxis.Unit)?.FirstOrDefault()?.Name ?? yAxis.Unit;
			}
		}

		foreach (var s in _chart.Series)
		{
			s.InitiallyVisible = true;
		}

		// The command always carries this one chart. AfterChartId passes through as the insertion
		// position.
		var command = new CreateOrUpdateDataViewChartCommand
		{
			DataViewId = _dataView.Id,
			Charts = new[] { _chart },
			AddAfterChartId = AfterChartId
		};
		var commandResult = await ServerConnection.ExecuteAsync(command).ConfigureAwait(false);

		// Maps the command result's reason onto the form's validation messages before the result
		// goes back to OnSaveAsync.
		_customValidation.ApplyReasonAsValidation(command, commandResult.GetReasonForCompatibility());

		return commandResult;
	}

	/// <summary>
	/// Refreshes the grid so it reloads _chart.Series through the delegate. Before
	/// SetLocalFieldsAsync creates the provider, it does nothing.
	/// </summary>
	private async Task OnSeriesChangedAsync()
	{
		if (_seriesDataSource != null)
		{
			await _seriesDataSource.RefreshAsync().ConfigureAwait(false);
		}
	}

	private async Task SetupNyquist()
	{
		ChartExamples.SetupNyquist(_chart!, GetSlotsForSpecialCharts());
		await RefreshSeriesAsync().ConfigureAwait(false);
	}

	/// <summary>
	/// Slots passed to the example setups. A SingleCell view is limited to the first resolved slot;
	/// other view types get them all.
	/// </summary>
	private ResolvedDataViewSlotDto[] GetSlotsForSpecialCharts()
	{
		var slots = _dataView!.ResolvedSlots;
		if (_dataView.Type == DataViewTypeDto.SingleCell)
		{
			slots = slots.Take(1).ToArray();
		}

		return slots;
	}

	private async Task SetupBodeZ()
	{
		ChartExamples.SetupBodeZ(_chart!, GetSlotsForSpecialCharts());
		await RefreshSeriesAsync().ConfigureAwait(false);
	}

	private async Task SetupBodePhi()
	{
		ChartExamples.SetupBodePhi(_chart!, GetSlotsForSpecialCharts());
		await RefreshSeriesAsync().ConfigureAwait(false);
	}

	public async Task SetupChargeDischargeVsCapacity()
	{
		ChartExamples.SetupChargeDischargeVsCapacity(_chart!, GetSlotsForSpecialCharts());
		await RefreshSeriesAsync().ConfigureAwait(false);
	}

	private async Task SetupCapacityRetention()
	{
		ChartExamples.SetupCapacityRetention(_chart!, GetSlotsForSpecialCharts());
		await RefreshSeriesAsync().ConfigureAwait(false);
	}

	private async Task SetupCapacitySlippagePerCycle()
	{
		ChartExamples.SetupCapacitySlippagePerCycle(_chart!, GetSlotsForSpecialCharts());
		await RefreshSeriesAsync().ConfigureAwait(false);
	}

	private async Task SetupCapacitySlippageAccumulated()
	{
		ChartExamples.SetupCapacitySlippageAccumulated(_chart!, GetSlotsForSpecialCharts());
		await RefreshSeriesAsync().ConfigureAwait(false);
	}

	/// <summary>
	/// Same grid refresh as OnSeriesChangedAsync, and a no-op while the provider is null.
	/// </summary>
	private async Task RefreshSeriesAsync()
	{
		if (_seriesDataSource != null)
		{
			await _seriesDataSource.RefreshAsync().ConfigureAwait(false);
		}
	}

	/// <summary>
	/// Passed to OpenAsync. A null Chart selects create mode, and the focus id and insertion id are
	/// copied into the component's properties.
	/// </summary>
	public record CreateOrUpdateChartDialogParameters(DataViewDto DataView, ChartSettingsDto? Chart, Guid? FocusOnScriptExecutionOrSlotId, Guid? AfterChartId) : IDialogRequest<bool>;
}
