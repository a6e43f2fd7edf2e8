/*
 * Renders a labelled Bootstrap select for choosing a chart series marker, with no wrapping element
 * or validation message. A null MarkerType from the parent is replaced by None whenever parameters
 * are set, so the select always starts on a listed option. A user's choice is stored in MarkerType
 * and then published through MarkerTypeChanged.
 */
using System.Linq.Expressions;
using SollaRix.Server.Domain.Common.Contract.Charts;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions.Styling;

public class MarkerPicker : ComponentBase
{
    [Parameter]
    public string? CssClass { get; set; }

    [Parameter]
    public ChartSeriesMarkerTypeDto? MarkerType { get; set; }

    [Parameter]
    public EventCallback<ChartSeriesMarkerTypeDto?> MarkerTypeChanged { get; set; }
    
    /// <summary>
    /// The options appear in this order because AutoSort is turned off below, and the enum name is
    /// used as each option's text.
    /// </summary>
    private readonly ChartSeriesMarkerTypeDto[] _lines = {
	    ChartSeriesMarkerTypeDto.None,
	    ChartSeriesMarkerTypeDto.Circle,
	    ChartSeriesMarkerTypeDto.Point,
	    ChartSeriesMarkerTypeDto.Cross
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
	    builder.OpenComponent<HxSelect<ChartSeriesMarkerTypeDto?, ChartSeriesMarkerTypeDto>>(0);
	    builder.AddComponentParameter(1, "CssClass", CssClass);
	    builder.AddComponentParameter(2, "Label", "Marker");
	    builder.AddComponentParameter(3, "Data", (IEnumerable<ChartSeriesMarkerTypeDto>)_lines);
	    builder.AddComponentParameter(4, "AutoSort", false);
	    builder.AddComponentParameter(5, "TextSelector", (Func<ChartSeriesMarkerTypeDto, string>)(s => s.ToString()));
	    builder.AddComponentParameter(6, "ValueSelector", (Func<ChartSeriesMarkerTypeDto, ChartSeriesMarkerTypeDto?>)(s => s));
	    builder.AddComponentParameter(7, "Nullable", (bool?)false);
	    builder.AddComponentParameter(8, "NullText", "No Marker");
	    builder.AddComponentParameter(9, "Value", MarkerType);
	    builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<ChartSeriesMarkerTypeDto?>(this, async value =>
	    {
		    MarkerType = value;
		    await PublishMarkerAsync();
	    }));
	    builder.AddComponentParameter(11, "ValueExpression", (Expression<Func<ChartSeriesMarkerTypeDto?>>)(() => MarkerType));
	    builder.CloseComponent();
    }

    protected override void OnParametersSet()
    {
	    MarkerType ??= ChartSeriesMarkerTypeDto.None;
    }

    /// <summary>
    /// Copies the callback to a local before invoking it; GetValueOrDefault sends a non-null marker
    /// even if MarkerType were null.
    /// </summary>
    private async Task PublishMarkerAsync()
    {
	    var publisher = MarkerTypeChanged;
	    await publisher.InvokeAsync(MarkerType.GetValueOrDefault()).ConfigureAwait(false);
    }
}
