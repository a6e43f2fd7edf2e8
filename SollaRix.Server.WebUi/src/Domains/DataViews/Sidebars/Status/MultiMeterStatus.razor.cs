/*
 * Renders a sidebar grid of multimeter readings as a Blazor component built by hand through the
 * render tree. Six current and voltage cells are always drawn from the required output status.
 * Dilation, force and pressure cells appear only when they hold a number. An EIS frequency cell,
 * read from the optional impedance status, is added only during EIS steps.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.DataViews.Sidebars.Status;

public class MultiMeterStatus : ComponentBase
{
	/// <summary>
	/// Fixed five decimals with rounding, so 0.0123456 shows as "0.01235"; the decimal separator
	/// follows the current culture.
	/// </summary>
	private const string ValueFormat = "0.00000";

	[Parameter, EditorRequired]
	public required StatusFromOutputData StateFromOutput { get; set; }

	[Parameter]
	public StatusFromOutputImpedanceData? StateFromOutputImpedance { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "multimeter-grid-container small mb-2 mt-2");

		AddCell(builder, 2, "I12 [mA]", "multimeter-grid-value--black", StateFromOutput.I12);
		AddCell(builder, 3, "I1R [mA]", "multimeter-grid-value--red", StateFromOutput.I1R);
		AddCell(builder, 4, "I2R [mA]", "multimeter-grid-value--blue", StateFromOutput.I2R);
		AddCell(builder, 5, "V12 [V]", "multimeter-grid-value--black", StateFromOutput.V12);
		AddCell(builder, 6, "V1R [V]", "multimeter-grid-value--red", StateFromOutput.V1R);
		AddCell(builder, 7, "V2R [V]", "multimeter-grid-value--blue", StateFromOutput.V2R);

		AddOptionalCell(builder, 8, "Dilation [µm]", StateFromOutput.Dilation);
		AddOptionalCell(builder, 9, "Force [N]", StateFromOutput.Force);
		AddOptionalCell(builder, 10, "Pressure [mbar]", StateFromOutput.Pressure);

		if (StateFromOutput.StepTypeEnum is ComposerStepType.EisGalvanostatic or ComposerStepType.EisPotentiostatic)
		{
			// If no impedance data was passed, this yields null and the cell is skipped.
			AddOptionalCell(builder, 11, "EIS Freq [Hz]", StateFromOutputImpedance?.Frequency);
		}

		builder.CloseElement();
	}

	private static void AddOptionalCell(RenderTreeBuilder builder, int sequence, string label, double? value)
	{
		// Rejects both a null value and NaN, so either one hides the whole cell.
		if (value is not double actual || double.IsNaN(actual))
		{
			return;
		}

		AddCell(builder, sequence, label, "multimeter-grid-value", actual);
	}

	private static void AddCell(RenderTreeBuilder builder, int sequence, string label, string valueClass, double value)
	{
		// The region gives each cell its own sequence scope, so the inner numbers 0 to 5 can
		// repeat across cells.
		builder.OpenRegion(sequence);
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "multimeter-grid-cell");
		// The label is inserted as raw markup, not encoded text.
		builder.AddMarkupContent(2, $"<div>{label}</div>");
		builder.OpenElement(3, "div");
		builder.AddAttribute(4, "class", valueClass);
		builder.AddContent(5, value.ToString(ValueFormat));
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseRegion();
	}
}
