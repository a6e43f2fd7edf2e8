/*
 * Shows a channel's receive and transmit traffic as two progress-bar rows. Each row's label gives
 * the average rate per second followed by the total in parentheses, both in human-readable byte
 * units. BuildRenderTree works out the label, a fixed maximum and the bar value for each
 * direction, then hands them to AddTrafficRow. AddTrafficRow wraps the row in a region and passes
 * these values to ElProgressBar with animation turned off.
 */
using SollaRix.Server.Domain.Controllers.Contract.Dtos;
using SollaRix.Server.WebUi.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SollaRix.Server.Utils.Common.Extensions;

namespace SollaRix.Server.WebUi.Domains.Controllers.Controls
{
	public class ChannelUtilization : ComponentBase
	{
		#region Parameters

		[Parameter]
		[EditorRequired]
		public required ChannelDto Dto { get; set; }
		#endregion

		#region Rendering

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "controller-details__container");

			// The received bar uses a fixed MaxValue of 100000, while the transmitted bar uses
			// 20000.
			AddTrafficRow(builder, 2, "Received:",
				SizeConversionExtensions.ByteToHumanReadable(Dto.RxAvg, "0.##") + "/s (" + SizeConversionExtensions.ByteToHumanReadable(Dto.RxSum, "0.##") + ")",
				100000f,
				ParsingExtensions.ToDoubleOrNull((Dto.RxAvg * 100d).ToString("F0")).GetValueOrDefault());

			AddTrafficRow(builder, 3, "Transmitted:",
				SizeConversionExtensions.ByteToHumanReadable(Dto.TxAvg, "0.##") + "/s (" + SizeConversionExtensions.ByteToHumanReadable(Dto.TxSum, "0.##") + ")",
				20000f,
				ParsingExtensions.ToDoubleOrNull((Dto.TxAvg * 100d).ToString("F0")).GetValueOrDefault());

			builder.CloseElement();
		}

		private static void AddTrafficRow(RenderTreeBuilder builder, int sequence, string name, string label, float maxValue, double value)
		{
			// The region scopes the inner sequence numbers 0–9, so both rows can share this
			// helper.
			builder.OpenRegion(sequence);
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "controller-details__container-content");
			builder.AddMarkupContent(2, $"<div class=\"controller-details__name text-muted\">{name}</div>");
			builder.OpenElement(3, "div");
			builder.AddAttribute(4, "class", "controller-details__value channel-utilization__progress");
			builder.OpenComponent<ElProgressBar>(5);
			builder.AddComponentParameter(6, "CustomLabel", label);
			builder.AddComponentParameter(7, "MaxValue", maxValue);
			builder.AddComponentParameter(8, "Value", value);
			builder.AddComponentParameter(9, "Animated", false);
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseRegion();
		}
		#endregion
	}
}
