/*
 * Renders a labelled Bootstrap select for choosing a chart series line style, followed by its
 * validation message, inside a div that carries the caller's CSS class. The component supports
 * two-way binding: the current LineType is shown as the selected value, and a user's choice is
 * written back to LineType and then forwarded to LineTypeChanged. Both the invalid styling and the
 * validation message are driven by LineTypeExpression together with the cascaded EditContext.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq.Expressions;
using Havit.Blazor.Components.Web.Bootstrap;
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.WebUi.Shared.Validations;

namespace SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions.Styling;

public class LinePicker : ComponentBase
{
    [CascadingParameter] EditContext CurrentEditContext { get; set; } = default!;

    [Parameter]
    public string? CssClass { get; set; }

    [Parameter]
    public ChartSeriesLineTypeDto? LineType { get; set; }

    [Parameter]
    public EventCallback<ChartSeriesLineTypeDto?> LineTypeChanged { get; set; }

    [Parameter]
    public Expression<Func<ChartSeriesLineTypeDto?>>? LineTypeExpression { get; set; }
    
    /// <summary>
    /// These are the only values the user can pick, shown in this order; each one needs a matching
    /// case in ToLineName.
    /// </summary>
    private ChartSeriesLineTypeDto[] _lines = {
	    ChartSeriesLineTypeDto.Auto,
	    ChartSeriesLineTypeDto.None,
	    ChartSeriesLineTypeDto.Line,
	    ChartSeriesLineTypeDto.SimpleDashedLine
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
	    // The sequence numbers are fixed literals so Blazor can match the same positions between
	    // renders; keep them unique and increasing when adding calls.
	    builder.OpenElement(0, "div");
	    builder.AddAttribute(1, "class", CssClass);

	    builder.OpenComponent<HxSelect<ChartSeriesLineTypeDto?, ChartSeriesLineTypeDto>>(2);
	    builder.AddComponentParameter(3, "Nullable", (bool?)false);
	    // Passes the cascaded EditContext and LineTypeExpression to a shared helper that supplies
	    // the input's invalid CSS class.
	    builder.AddComponentParameter(4, "InputCssClass",
		    CustomValidationExtensions.GetBootstrapIsInvalidCssForFieldExpression<ChartSeriesLineTypeDto?>(CurrentEditContext, LineTypeExpression));
	    builder.AddComponentParameter(5, "Label", "Line");
	    builder.AddComponentParameter(6, "Data", (IEnumerable<ChartSeriesLineTypeDto>)_lines);
	    builder.AddComponentParameter(7, "ValidationMessageMode", (ValidationMessageMode?)ValidationMessageMode.Regular);
	    builder.AddComponentParameter(8, "TextSelector", (Func<ChartSeriesLineTypeDto, string>)ToLineName);
	    builder.AddComponentParameter(9, "ValueSelector", (Func<ChartSeriesLineTypeDto, ChartSeriesLineTypeDto?>)(s => s));
	    builder.AddComponentParameter(10, "Value", LineType);
	    // Stores the choice locally before notifying the parent, so this component's next render
	    // already uses the new value.
	    builder.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<ChartSeriesLineTypeDto?>(this, async value =>
	    {
		    LineType = value;
		    await LineTypeChanged.InvokeAsync(LineType).ConfigureAwait(false);
	    }));
	    builder.AddComponentParameter(12, "ValueExpression", (Expression<Func<ChartSeriesLineTypeDto?>>)(() => LineType));
	    builder.CloseComponent();

	    builder.AddMarkupContent(13, "\n\n\t");

	    builder.OpenComponent<HxValidationMessage<ChartSeriesLineTypeDto?>>(14);
	    builder.AddComponentParameter(15, "For", LineTypeExpression);
	    builder.CloseComponent();

	    builder.CloseElement();
    }

    /// <summary>
    /// Maps each option to its display text, for example SimpleDashedLine to "Dashed Line"; any
    /// other value throws ArgumentOutOfRangeException, so a value added to _lines needs a new case
    /// here.
    /// </summary>
    private static string ToLineName(ChartSeriesLineTypeDto s)
    {
	    return s switch
	    {
		    ChartSeriesLineTypeDto.Auto => "Auto Line",
		    ChartSeriesLineTypeDto.None => "No Line",
		    ChartSeriesLineTypeDto.Line => "Solid Line",
		    ChartSeriesLineTypeDto.SimpleDashedLine => "Dashed Line",
		    _ => throw new ArgumentOutOfRangeException(nameof(s), s, null)
	    };
    }
}
