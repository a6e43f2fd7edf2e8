/*
 * Renders a controller's general details as name/value rows: the primary network address as a
 * link, the tester type, the controller software version when an embedded computer is present, and
 * optionally the connection state. Nothing is rendered when Dto is null. Rows are written inline
 * with fixed sequence numbers 0–29 rather than through regions. Each conditional row therefore
 * keeps the same numbers whether or not the rows before it appear.
 */
using SollaRix.Server.Domain.Controllers.Contract.Dtos;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.Controllers.Controls;


public class ControllerGeneralDetails : ComponentBase
{
	#region Parameters

	[Parameter]
	[EditorRequired]
	public required RuntimeControllerStateDto Dto { get; set; }

	[Parameter]
	public bool ShowConnection { get; set; }
	#endregion

	#region Rendering

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		if (Dto is null)
		{
			return;
		}

		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "controller-details__container");

		builder.OpenElement(2, "div");
		builder.AddAttribute(3, "class", "controller-details__container-content");
		builder.AddMarkupContent(4, "<div class=\"controller-details__name text-muted\">Address:</div>");
		builder.OpenElement(5, "div");
		builder.AddAttribute(6, "class", "controller-details__value");
		var primaryNetworkAddress = Dto.Settings?.CalculatedPrimaryNetworkAddress;
		builder.OpenComponent<Href>(7);
		builder.AddComponentParameter(8, "Link", "http://" + primaryNetworkAddress + ":4712");
		builder.AddAttribute(9, "LinkTemplate", (RenderFragment)(linkBuilder => linkBuilder.AddContent(10, primaryNetworkAddress)));
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(11, "div");
		builder.AddAttribute(12, "class", "controller-details__container-content");
		builder.AddMarkupContent(13, "<div class=\"controller-details__name text-muted\">Type:</div>");
		builder.OpenElement(14, "div");
		builder.AddAttribute(15, "class", "controller-details__value");
		var state = Dto.State;
		// If State is null, null is passed and the Type cell stays empty. Otherwise the tester
		// type is shown through ToDescriptionString.
		builder.AddContent(16, state is null ? null : state.TesterType.ToDescriptionString());
		builder.CloseElement();
		builder.CloseElement();

		if (Dto.State?.EmbeddedComputer is not null)
		{
			builder.OpenElement(17, "div");
			builder.AddAttribute(18, "class", "controller-details__container-content");
			builder.AddMarkupContent(19, "<div class=\"controller-details__name text-muted\">Controller Version:</div>");
			builder.OpenElement(20, "div");
			builder.AddAttribute(21, "class", "controller-details__value");
			builder.AddContent(22, Dto.State?.EmbeddedComputer?.MidevioSoftwareVersion);
			builder.CloseElement();
			builder.CloseElement();
		}

		// ShowConnection defaults to false, so the State row appears only when the parent sets it.
		// Dto.Connection is passed as is. ControllerConnectionState shows an error icon when that
		// value is null.
		if (ShowConnection)
		{
			builder.OpenElement(23, "div");
			builder.AddAttribute(24, "class", "controller-details__container-content");
			builder.AddMarkupContent(25, "<div class=\"controller-details__name text-muted\">State:</div>");
			builder.OpenElement(26, "div");
			builder.AddAttribute(27, "class", "controller-details__value");
			builder.OpenComponent<ControllerConnectionState>(28);
			builder.AddComponentParameter(29, "ConnectionStateDto", Dto.Connection);
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();
		}

		builder.CloseElement();
	}
	#endregion
}
