/*
 * Three small render-tree components for a channel's popup: its pending error state as a severity
 * icon, its board connection state as coloured text with the tester's description, and its last
 * multimeter reading as a label and value list. Each renders only from its parameters and draws
 * nothing, or a placeholder, when the data is missing.
 */
using SollaRix.Server.Domain.Controllers.Contract.Dtos;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Shared.Controls.Lists;
using SollaRix.Server.WebUi.Shared.Icons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.Controllers.Popups;

/// <summary>The severity icon of a channel's pending error, warning or info, its message as the tooltip; nothing without one.</summary>
public class ChannelErrorState : ComponentBase
{
	[Parameter] public ChannelDto? ChannelDto { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		var error = ChannelDto?.ChannelErrorState;
		if (error is null)
			return;

		builder.OpenElement(0, "span");
		builder.AddAttribute(1, "title", error.Message);
		builder.OpenComponent<ElSeverityIcon>(2);
		// The icon gets the severity as the enum member's name, not the enum value.
		builder.AddComponentParameter(3, "Severity", error.SeverityEnum.ToString());
		builder.CloseComponent();
		builder.CloseElement();
	}
}

/// <summary>A channel's board connection state, with the tester's description of it in muted text.</summary>
public class ChannelConnectionState : ComponentBase
{
	[Parameter] public ChannelDto? ChannelDto { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		var state = ChannelDto?.State;
		builder.OpenElement(0, "span");
		// Connected and Detected get the success colour, Error and NotFound the danger colour; any
		// other state, or none, gets a null class, which Blazor leaves off the element.
		builder.AddAttribute(1, "class", state switch
		{
			BoardConnectionStateDto.Connected or BoardConnectionStateDto.Detected => "el-color-success",
			BoardConnectionStateDto.Error or BoardConnectionStateDto.NotFound => "el-color-danger",
			_ => null
		});
		// Without a channel or a state, a dash is shown.
		builder.AddContent(2, state?.ToDescriptionString() ?? "-");
		builder.CloseElement();
		if (!string.IsNullOrEmpty(ChannelDto?.StateDescription))
		{
			builder.OpenElement(3, "span");
			builder.AddAttribute(4, "class", "text-muted ms-1");
			builder.AddContent(5, ChannelDto.StateDescription);
			builder.CloseElement();
		}
	}
}

/// <summary>The last multimeter reading of a channel: voltages, currents and the further values the tester sends.</summary>
public class ChannelMultimeter : ComponentBase
{
	[Parameter] public MultiMeterStateDto? Multimeter { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		if (Multimeter is null)
			return;

		builder.OpenComponent<FieldList>(0);
		builder.AddAttribute(1, "ChildContent", (RenderFragment)(list =>
		{
			// Six fixed rows with three decimals, so 3.3 shows as 3.300; the additional values
			// follow exactly as the tester sent them, unformatted.
			Row(list, "V12 [V]", Multimeter.V12.ToString("0.000"));
			Row(list, "V1R [V]", Multimeter.V1R.ToString("0.000"));
			Row(list, "V2R [V]", Multimeter.V2R.ToString("0.000"));
			Row(list, "I12 [mA]", Multimeter.I12.ToString("0.000"));
			Row(list, "I1R [mA]", Multimeter.I1R.ToString("0.000"));
			Row(list, "I2R [mA]", Multimeter.I2R.ToString("0.000"));
			foreach (var (name, value) in Multimeter.AdditionalData)
				Row(list, name, value);
		}));
		builder.CloseComponent();
	}

	private static void Row(RenderTreeBuilder builder, string label, string value)
	{
		builder.OpenComponent<FieldListItem>(0);
		// The label is the key among sibling rows, so labels must be unique: the additional data
		// must not repeat a fixed label or each other.
		builder.SetKey(label);
		builder.AddComponentParameter(1, "Label", label);
		builder.AddComponentParameter(2, "Value", value);
		builder.CloseComponent();
	}
}
