/*
 * Renders one chart series as a collapsible Bootstrap card. The title holds a toggle button
 * showing the series name and a small SVG preview of the series' line colour, dash pattern and
 * marker. Unless the card is collapsed, the body hosts a data-source selector and a style
 * selector. Both selectors receive the same Series object and report edits through
 * OnAfterSeriesChanged, which re-renders and passes the series on to the parent via SeriesChanged.
 * Collapsed has three states: null and false both show the body.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions.Selections;
using SollaRix.Server.WebUi.Shared.Icons;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions;

public class ChartSeriesDefinition : ComponentBase
{
	[Parameter]
	public required DataViewDto DataView { get; set; }

	[Parameter]
	public string? CssClass { get; set; }

	[Parameter]
	public required UpdateChartSettingsDto Chart { get; set; }

	[Parameter]
	public required UpdateChartSeriesDto Series { get; set; }

	[Parameter]
	public EventCallback<UpdateChartSeriesDto> SeriesChanged { get; set; }

	[Parameter]
	public bool? Collapsed { get; set; }

	/// <summary>
	/// Overrides any Collapsed value the parent passed when the series has no usable Y-field label
	/// suggestion, so the selectors start visible. A null YField counts as having no suggestion.
	/// </summary>
	protected override void OnInitialized()
	{
		base.OnInitialized();
		if (string.IsNullOrWhiteSpace(Series.YField?.LabelSuggestion))
		{
			Collapsed = false;
		}
	}

	/// <summary>
	/// Sequence numbers are fixed constants because Blazor diffs render trees by them, so each code
	/// position must keep its own number.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		__builder.OpenComponent<HxCard>(0);
		__builder.AddAttribute(1, "CssClass", $"{CssClass} card__chart-series-definition");
		__builder.AddAttribute(2, "style", "--bs-card-spacer-y: 2px; --bs-card-title-spacer-y: 2px;");
		// The body is a lambda, so Collapsed is read each time the card body renders, not once.
		__builder.AddAttribute(3, "BodyTemplate", (RenderFragment)(bodyBuilder =>
		{
			bodyBuilder.OpenComponent<HxCardTitle>(4);
			bodyBuilder.AddAttribute(5, "ChildContent", (RenderFragment)BuildTitleContent);
			bodyBuilder.CloseComponent();
			// Checking "!= true" shows the body for both null and false.
			if (Collapsed != true)
			{
				bodyBuilder.OpenElement(6, "div");
				bodyBuilder.AddAttribute(7, "style", "display: grid; grid-template-columns: 1fr 1fr; gap:  10px;");

				bodyBuilder.OpenComponent<ChartSeriesDataSourceSelection>(8);
				bodyBuilder.AddAttribute(9, "DataView", DataView);
				bodyBuilder.AddAttribute(10, "Chart", Chart);
				bodyBuilder.AddAttribute(11, "Series", Series);
				// Both child callbacks first store the incoming series locally, so the next render
				// passes the updated object to both selectors.
				bodyBuilder.AddAttribute(12, "SeriesChanged", EventCallback.Factory.Create<UpdateChartSeriesDto>(this, __value => { Series = __value; OnAfterSeriesChanged(); }));
				bodyBuilder.CloseComponent();

				bodyBuilder.OpenComponent<ChartSeriesStyleSelection>(13);
				bodyBuilder.AddAttribute(14, "DataView", DataView);
				bodyBuilder.AddAttribute(15, "Series", Series);
				bodyBuilder.AddAttribute(16, "SeriesChanged", EventCallback.Factory.Create<UpdateChartSeriesDto>(this, __value => { Series = __value; OnAfterSeriesChanged(); }));
				bodyBuilder.CloseComponent();

				bodyBuilder.CloseElement();
			}
		}));
		__builder.CloseComponent();
	}

	private void BuildTitleContent(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "style", "display: flex; flex-direction: column; border: solid 2px transparent; ");

		builder.OpenElement(2, "div");
		builder.AddAttribute(3, "style", "display: flex; gap:  5px;");
		builder.OpenComponent<HxButton>(4);
		// The plus icon appears only when explicitly collapsed; a null state shows minus, matching
		// the expanded body.
		builder.AddAttribute(5, "Icon", (IconBase)(Collapsed == true ? FontAwesomeIcon.SquarePlus : FontAwesomeIcon.SquareMinus));
		builder.AddAttribute(6, "CssClass", "p-0");
		builder.AddAttribute(7, "Size", (ButtonSize?)ButtonSize.Regular);
		builder.AddAttribute(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleVisibility));
		// The button text uses Series.Name through OrIfNullOrWhiteSpace, with the series name
		// derived from the chart and data view as the alternative.
		builder.AddAttribute(9, "Text", StringExtensions.OrIfNullOrWhiteSpace(Series.Name, SollaRix.Server.Domain.Measurements.Contract.DataViews.ChartExtensions.GetDefaultSeriesName(Series, Chart, DataView)));
		builder.CloseComponent();
		builder.CloseElement();

		// A series with no resolvable colour draws its preview in black.
		var lineColor = DataView.GetResolvedLineColor(Chart, Series)?.ToHexColorCode() ?? "black";
		var strokeArray = DataView.GetStorkeArray(Chart, Series);

		builder.OpenElement(10, "div");
		// Clicking the preview strip toggles the body just like the title button.
		builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleVisibility));
		builder.OpenElement(12, "svg");
		builder.AddAttribute(13, "xmlns", "http://www.w3.org/2000/svg");
		builder.AddAttribute(14, "width", "100%");
		builder.AddAttribute(15, "height", "10px");

		// A null Style also draws the line, because its null LineType is not equal to None.
		if (Series.Style?.LineType != ChartSeriesLineTypeDto.None)
		{
			builder.OpenElement(16, "line");
			builder.AddAttribute(17, "x1", "0");
			builder.AddAttribute(18, "y1", "5");
			builder.AddAttribute(19, "x2", "50");
			builder.AddAttribute(20, "y2", "5");
			builder.AddAttribute(21, "stroke", lineColor);
			builder.AddAttribute(22, "stroke-width", "2");
			// With no stroke array the dasharray is empty, giving a solid line.
			builder.AddAttribute(23, "stroke-dasharray", strokeArray is not null ? StringExtensions.JoinArrayByComma(strokeArray) : string.Empty);
			builder.CloseElement();
		}

		// Draws two diagonals from x 20 to 30 over the full 10px height, forming an X centred near
		// the middle of the 50-unit line.
		if (Series.Style?.MarkerType == ChartSeriesMarkerTypeDto.Cross)
		{
			builder.OpenElement(24, "line");
			builder.AddAttribute(25, "x1", "20");
			builder.AddAttribute(26, "y1", "0");
			builder.AddAttribute(27, "x2", "30");
			builder.AddAttribute(28, "y2", "10");
			builder.AddAttribute(29, "stroke", lineColor);
			builder.AddAttribute(30, "stroke-width", "2");
			builder.CloseElement();

			builder.OpenElement(31, "line");
			builder.AddAttribute(32, "x1", "20");
			builder.AddAttribute(33, "y1", "10");
			builder.AddAttribute(34, "x2", "30");
			builder.AddAttribute(35, "y2", "0");
			builder.AddAttribute(36, "stroke", lineColor);
			builder.AddAttribute(37, "stroke-width", "2");
			builder.CloseElement();
		}

		if (Series.Style?.MarkerType == ChartSeriesMarkerTypeDto.Circle)
		{
			// Draws a filled radius-5 disc, then a white radius-4 disc on top of it, which leaves
			// a 1px ring in the line colour.
			builder.OpenElement(38, "circle");
			builder.AddAttribute(39, "cx", "24.5");
			builder.AddAttribute(40, "cy", "5");
			builder.AddAttribute(41, "r", "5");
			builder.AddAttribute(42, "fill", lineColor);
			builder.CloseElement();
			builder.AddMarkupContent(43, "<circle cx=\"24.5\" cy=\"5\" r=\"4\" fill=\"white\"></circle>");
		}

		if (Series.Style?.MarkerType == ChartSeriesMarkerTypeDto.Point)
		{
			builder.OpenElement(44, "circle");
			builder.AddAttribute(45, "cx", "24.5");
			builder.AddAttribute(46, "cy", "5");
			builder.AddAttribute(47, "r", "5");
			builder.AddAttribute(48, "fill", lineColor);
			builder.CloseElement();
		}

		// Closes, in order, the svg, the preview div and the outer column div.
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
	}

	/// <summary>
	/// Returns early on a null series without raising SeriesChanged.
	/// </summary>
	private void OnAfterSeriesChanged()
	{
		if (Series is null)
		{
			return;
		}

		if (Series.Style?.LineColor is null && Series.YField is not null && !string.IsNullOrWhiteSpace(Series.YField.LabelSuggestion) && DataView.Type == DataViewTypeDto.SingleCell)
		{
			if (SeriesColors.IsOneOfTheAutoColors(Series.Style?.LineColor))
			{
				Series.Style.LineColor = SeriesColors.GetSeriesColor(Series.YField.LabelSuggestion);
			}
		}

		// Re-renders this card so the title and preview reflect the edit, then hands the same
		// Series instance to the parent.
		StateHasChanged();
		SeriesChanged.InvokeAsync(Series);
	}

	/// <summary>
	/// Toggling from null gives true, because null already renders as expanded. The callback was
	/// created with this component as receiver, so Blazor re-renders it after the toggle.
	/// </summary>
	private void ToggleVisibility()
	{
		if (Collapsed is null)
		{
			Collapsed = true;
		}
		else
		{
			Collapsed = !Collapsed;
		}

	}
}
