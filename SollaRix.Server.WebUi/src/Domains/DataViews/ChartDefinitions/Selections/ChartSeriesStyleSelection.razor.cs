/*
 * Renders a card of style editors for one chart series, shown only when the series has a Style
 * object; otherwise it shows a short message instead. Each editor (line colour, line type, marker
 * type, auto-hide marker) writes its new value straight into Series.Style. It then calls
 * OnStateChangedAsync, which raises SeriesChanged with the same Series instance. The parent
 * therefore gets back the object it passed in, already modified, rather than a copy.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions.Styling;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions.Selections
{
    public class ChartSeriesStyleSelection : ComponentBase
    {
        [Parameter]
        public required DataViewDto DataView { get; set; }

        [Parameter]
        public required UpdateChartSeriesDto Series { get; set; }

        [Parameter]
        public EventCallback<UpdateChartSeriesDto> SeriesChanged { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The card's body is built inside the BodyTemplate fragment. Sequence numbers are
            // fixed literals so that Blazor's render-tree diff can match each node between
            // renders.
            builder.OpenComponent<HxCard>(0);
            builder.AddComponentParameter(1, "CssClass", "");
            builder.AddAttribute(2, "BodyTemplate", (RenderFragment)(body =>
            {
                body.OpenElement(3, "div");
                body.AddAttribute(4, "style", "display: flex; flex-direction: row; gap: 10px; flex-wrap: wrap;");
                // Every editor reads and writes Series.Style, so all four are skipped when it is
                // null. In that case the only output is the placeholder markup, and nothing can
                // raise SeriesChanged.
                if (Series.Style != null)
                {
                    body.OpenComponent<ColorPicker>(5);
                    body.AddComponentParameter(6, "CssClass", "flex-grid-like-one-column");
                    body.AddComponentParameter(7, "Color", Series.Style.LineColor);
                    body.AddComponentParameter(8, "ColorChanged", EventCallback.Factory.Create<ChartSeriesColorDto>(this, async value =>
                    {
                        // The value is stored on the shared Style object before notifying, so the
                        // parent's copy is already updated when SeriesChanged fires.
                        Series.Style.LineColor = value;
                        await OnStateChangedAsync();
                    }));
                    body.CloseComponent();

                    body.OpenComponent<LinePicker>(9);
                    body.AddComponentParameter(10, "CssClass", "flex-grid-like-two-column");
                    body.AddComponentParameter(11, "LineType", Series.Style.LineType);
                    body.AddComponentParameter(12, "LineTypeChanged", EventCallback.Factory.Create<ChartSeriesLineTypeDto?>(this, async value =>
                    {
                        Series.Style.LineType = value;
                        await OnStateChangedAsync();
                    }));
                    // LineTypeExpression tells LinePicker which model property it is bound to, for
                    // example for validation. MarkerPicker below gets only the value and callback,
                    // with no expression.
                    body.AddComponentParameter(13, "LineTypeExpression", (Expression<Func<ChartSeriesLineTypeDto?>>)(() => Series.Style.LineType));
                    body.CloseComponent();

                    body.OpenComponent<MarkerPicker>(14);
                    body.AddComponentParameter(15, "CssClass", "flex-grid-like-two-column");
                    body.AddComponentParameter(16, "MarkerType", Series.Style.MarkerType);
                    body.AddComponentParameter(17, "MarkerTypeChanged", EventCallback.Factory.Create<ChartSeriesMarkerTypeDto?>(this, async value =>
                    {
                        Series.Style.MarkerType = value;
                        await OnStateChangedAsync();
                    }));
                    body.CloseComponent();

                    body.OpenComponent<HxCheckbox>(18);
                    body.AddComponentParameter(19, "CssClass", "flex-grid-like-two-column");
                    body.AddComponentParameter(20, "Label", "Auto Hide Marker");
                    body.AddComponentParameter(21, "Text", "Hide if many data points visible");
                    // AutoMarker is a plain bool, so the checkbox always has a definite checked or
                    // unchecked state.
                    body.AddComponentParameter(22, "Value", Series.Style.AutoMarker);
                    body.AddComponentParameter(23, "ValueChanged", EventCallback.Factory.Create<bool>(this, async value =>
                    {
                        Series.Style.AutoMarker = value;
                        await OnStateChangedAsync();
                    }));
                    body.AddComponentParameter(24, "ValueExpression", (Expression<Func<bool>>)(() => Series.Style.AutoMarker));
                    body.CloseComponent();
                }
                else
                {
                    body.AddMarkupContent(25, "<div>No style available</div>");
                }
                body.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// All four editor callbacks funnel through here, passing the mutated Series itself as the
        /// callback argument.
        /// </summary>
        private async Task OnStateChangedAsync()
        {
            await SeriesChanged.InvokeAsync(Series).ConfigureAwait(false);
        }
    }
}
