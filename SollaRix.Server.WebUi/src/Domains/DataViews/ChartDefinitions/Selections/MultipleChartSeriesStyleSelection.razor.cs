/*
 * Renders one card of style controls that edit the line color, line type, marker type and
 * auto-hide-marker flag of several chart series at once. For each property it asks IsCommon about
 * the values across Series. If IsCommon holds, it shows a normal picker seeded from the first
 * series. Otherwise it shows a MixedInDataSourceField whose reset copies the first series' value
 * onto the rest. Every edit goes through ApplyToAllAsync, which writes into the existing series
 * objects and then raises SeriesChanged with the same array.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions.Styling;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using SollaRix.Server.Utils.Common.Extensions;

namespace SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions.Selections;

public class MultipleChartSeriesStyleSelection : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // The card class depends on HasBorder: true gives an empty class, false gives
        // "card--no-border" to drop the border.
        __builder.OpenComponent<HxCard>(0);
        __builder.AddComponentParameter(1, "CssClass", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(HasBorder ? "" : "card--no-border"));
        __builder.AddAttribute(2, "BodyTemplate", (Microsoft.AspNetCore.Components.RenderFragment)(__builder2 =>
        {
            __builder2.OpenElement(3, "div");
            // The controls sit in one wrapping flex row, so the one-column and two-column classes
            // on each control decide how they share the width.
            __builder2.AddAttribute(4, "style", "display: flex; flex-direction: row; gap: 10px; flex-wrap: wrap;");
            // The first series is the reference for both the values shown in the pickers and the
            // values a reset copies to the other series.
            var first = Series.FirstOrDefault();
            // Three series with colors A, A, A show the color picker set to A. Colors A, A, B fall
            // to the mixed field below.
            if (Series.Select(i => i.Style?.LineColor).IsCommon())
            {
                __builder2.OpenComponent<ColorPicker>(5);
                __builder2.AddComponentParameter(6, "Color", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<ChartSeriesColorDto>(first.Style?.LineColor));
                __builder2.AddComponentParameter(7, "ColorChanged", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<ChartSeriesColorDto>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<SollaRix.Server.Domain.Common.Contract.Charts.ChartSeriesColorDto>((object)this, new Func<SollaRix.Server.Domain.Common.Contract.Charts.ChartSeriesColorDto, System.Threading.Tasks.Task>(async i =>
                {
                    // Runs once per series that has a Style, so the picked color replaces every
                    // series' color, not only the first one's.
                    await ApplyToAllAsync(s => s.Style.LineColor = i).ConfigureAwait(false);
                                }))));
                __builder2.AddComponentParameter(8, "CssClass", (object)"flex-grid-like-one-column");
                __builder2.CloseComponent();
            }
            else
            {
                // With differing colors no single value can be shown. Resetting writes the first
                // series' color, or null when it has no Style, onto all styled series. For A, A, B
                // that gives A, A, A, and the next render shows the picker.
                __builder2.OpenComponent<MixedInDataSourceField>(9);
                __builder2.AddComponentParameter(10, "Label", (object)"Color");
                __builder2.AddComponentParameter(11, "CssClass", (object)"flex-grid-like-one-column");
                __builder2.AddComponentParameter(12, "OnReset", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create((object)this, new Func<object, Task>(async _ =>
                {
                    await ApplyToAllAsync(s => s.Style.LineColor = first.Style?.LineColor);
                                }))));
                __builder2.CloseComponent();
            }

            // Same pattern as color. The line type is shown only when the series agree on it.
            if (Series.Select(i => i.Style?.LineType).IsCommon())
            {
                __builder2.OpenComponent<LinePicker>(13);
                __builder2.AddComponentParameter(14, "CssClass", (object)"flex-grid-like-two-column");
                __builder2.AddComponentParameter(15, "LineType", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<ChartSeriesLineTypeDto?>(first.Style?.LineType));
                // The binding expression refers to the first series only, while changes still go
                // to every series through LineTypeChanged.
                __builder2.AddComponentParameter(16, "LineTypeExpression", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<Func<ChartSeriesLineTypeDto?>>>((System.Linq.Expressions.Expression<Func<ChartSeriesLineTypeDto?>>)(() => first.Style.LineType)));
                __builder2.AddComponentParameter(17, "LineTypeChanged", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<ChartSeriesLineTypeDto?>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<ChartSeriesLineTypeDto?>((object)this, new Func<ChartSeriesLineTypeDto?, System.Threading.Tasks.Task>(async i =>
                {
                    await ApplyToAllAsync(s => s.Style.LineType = i).ConfigureAwait(false);
                                }))));
                __builder2.CloseComponent();
            }
            else
            {
                __builder2.OpenComponent<MixedInDataSourceField>(18);
                __builder2.AddComponentParameter(19, "Label", (object)"Line Type");
                __builder2.AddComponentParameter(20, "CssClass", (object)"flex-grid-like-two-column");
                __builder2.AddComponentParameter(21, "OnReset", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create((object)this, new Func<Task>(async () =>
                {
                    await ApplyToAllAsync(s => s.Style.LineType = first.Style?.LineType).ConfigureAwait(false);
                                }))));
                __builder2.CloseComponent();
            }

            if (Series.Select(i => i.Style?.MarkerType).IsCommon())
            {
                // When the first series has no Style or no marker type, the picker is given the
                // enum's default value rather than null.
                ChartSeriesMarkerTypeDto markerType = first.Style?.MarkerType ?? default;
                __builder2.OpenComponent<MarkerPicker>(22);
                __builder2.AddComponentParameter(23, "CssClass", (object)"flex-grid-like-two-column");
                __builder2.AddComponentParameter(24, "MarkerType", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<ChartSeriesMarkerTypeDto?>(new ChartSeriesMarkerTypeDto?(markerType)));
                __builder2.AddComponentParameter(25, "MarkerTypeChanged", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<ChartSeriesMarkerTypeDto?>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<ChartSeriesMarkerTypeDto?>((object)this, new Func<ChartSeriesMarkerTypeDto?, System.Threading.Tasks.Task>(async i =>
                {
                    // A null coming back from the picker is written as null to every styled
                    // series.
                    await ApplyToAllAsync(s => s.Style.MarkerType = i).ConfigureAwait(false);
                                }))));
                __builder2.CloseComponent();
            }
            else
            {
                __builder2.OpenComponent<MixedInDataSourceField>(26);
                __builder2.AddComponentParameter(27, "Label", (object)"Marker Type");
                __builder2.AddComponentParameter(28, "CssClass", (object)"flex-grid-like-two-column");
                __builder2.AddComponentParameter(29, "OnReset", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create((object)this, new Func<Task>(async () =>
                {
                    await ApplyToAllAsync(s => s.Style.MarkerType = first.Style?.MarkerType).ConfigureAwait(false);
                                }))));
                __builder2.CloseComponent();
            }

            // Null Style and null AutoMarker count as values in this comparison, so series holding
            // true, null show the mixed field.
            if (Series.Select(i => i.Style?.AutoMarker).IsCommon())
            {
                __builder2.OpenComponent<HxCheckbox>(30);
                __builder2.AddComponentParameter(31, "CssClass", (object)"flex-grid-like-two-column");
                __builder2.AddComponentParameter(32, "Label", (object)"Auto Hide Marker");
                __builder2.AddComponentParameter(33, "Text", (object)"Hide if many data points visible");
                // The checkbox needs a plain bool, so a missing value on the first series shows as
                // unchecked.
                __builder2.AddComponentParameter(34, "Value", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(first.Style?.AutoMarker ?? false));
                __builder2.AddComponentParameter(35, "ValueExpression", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<Func<bool>>>((System.Linq.Expressions.Expression<Func<bool>>)(() => first.Style.AutoMarker)));
                __builder2.AddComponentParameter(36, "ValueChanged", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<bool>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>((object)this, new Func<bool, System.Threading.Tasks.Task>(async value =>
                {
                    await ApplyToAllAsync(s => s.Style.AutoMarker = value).ConfigureAwait(false);
                                }))));
                __builder2.CloseComponent();
            }
            else
            {
                __builder2.OpenComponent<MixedInDataSourceField>(37);
                __builder2.AddComponentParameter(38, "Label", (object)"Auto Hide Marker");
                __builder2.AddComponentParameter(39, "CssClass", (object)"flex-grid-like-two-column");
                __builder2.AddComponentParameter(40, "OnReset", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create((object)this, new Func<Task>(async () =>
                {
                    // The reset writes false when the first series has no value, matching what the
                    // checkbox would have shown.
                    await ApplyToAllAsync(s => s.Style.AutoMarker = first.Style?.AutoMarker ?? false).ConfigureAwait(false);
                                }))));
                __builder2.CloseComponent();
            }

            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
    }

    [Parameter]
    public required DataViewDto DataView { get; set; }

    [Parameter]
    public bool HasBorder { get; set; } = true;

    /// <summary>
    /// The elements are changed in place by every edit. A caller that keeps a reference to this
    /// array sees changes before SeriesChanged fires.
    /// </summary>
    [Parameter]
    public required UpdateChartSeriesDto[] Series { get; set; }

    /// <summary>
    /// Receives the same array instance passed in as Series, not a copy, after each edit or reset.
    /// </summary>
    [Parameter]
    public EventCallback<UpdateChartSeriesDto[]> SeriesChanged { get; set; }

    /// <summary>
    /// Applies one setter to every series in turn and then raises SeriesChanged once, so a single
    /// edit on four series causes one notification, not four. The setters written in the render
    /// code use s.Style without a null check, which is why series without a Style are skipped here.
    /// </summary>
    private async Task ApplyToAllAsync(Action<UpdateChartSeriesDto> action)
    {
        foreach (var i in Series)
        {
            // A series with no Style is left unchanged. It keeps a null Style even after a reset,
            // so it can keep the field showing as mixed.
            if (i.Style is null)
            {
                continue;
            }

            action(i);
        }

        // Fires even when every series was skipped, so the parent is notified after any edit
        // attempt.
        await OnStateChangedAsync();
    }

    private async Task OnStateChangedAsync()
    {
        // Hands the whole array to the parent, which decides how the changed series are kept.
        await SeriesChanged.InvokeAsync(Series).ConfigureAwait(false);
    }
}
