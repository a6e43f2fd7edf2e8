/*
 * Renders a channel's board and firmware details as five labelled name/value rows inside one
 * container div. A static helper writes each row, so every row gets the same markup.
 */
using SollaRix.Server.Domain.Controllers.Contract.Dtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;


namespace SollaRix.Server.WebUi.Domains.Controllers.Controls;


public class ChannelTechnicalDetails : ComponentBase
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
		// Board or Firmware may be null. The null-conditional then passes null, and the row still
		// shows its label with an empty value cell.
		AddDetail(builder, 2, "Board ID:", Dto.Board?.Id);
		AddDetail(builder, 3, "Board Serial Number:", Dto.Board?.SerialNumber);
		AddDetail(builder, 4, "Board Revision:", Dto.Board?.Version);
		AddDetail(builder, 5, "Firmware Date:", Dto.Firmware?.Date);
		AddDetail(builder, 6, "Firmware Version:", Dto.Firmware?.Version);
		builder.CloseElement();
	}

	private static void AddDetail(RenderTreeBuilder builder, int sequence, string name, object? value)
	{
		// The region gives each row its own sequence-number scope, so the helper can reuse 0–5 for
		// every row without clashing with the outer numbers 2–6.
		builder.OpenRegion(sequence);
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "controller-details__container-content");
		builder.AddMarkupContent(2, $"<div class=\"controller-details__name text-muted\">{name}</div>");
		builder.OpenElement(3, "div");
		builder.AddAttribute(4, "class", "controller-details__value");
		builder.AddContent(5, value);
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseRegion();
	}
	#endregion
}
