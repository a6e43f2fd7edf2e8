/*
 * Shows a controller's connection state as an icon followed by the calculated display state text,
 * in one of three layouts. If there is a disconnection reason, it shows a severity icon for the
 * highest message severity, wrapped in a tooltip that lists the messages. Otherwise a connected
 * network shows a success check, and anything else, including a null DTO, shows an error icon.
 * CssClass is added to the outer div's class in all three layouts.
 */
using System.Linq;
using System.Net;
using SollaRix.Server.Domain.Controllers.Contract.Dtos;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.TooltipsAndOthers;
using Havit.Blazor.Components.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.Controllers.Controls;

public class ControllerConnectionState : ComponentBase
{
	#region Parameters

	[Parameter]
	[EditorRequired]
	public required ConnectionStateDto ConnectionStateDto { get; set; }

	[Parameter]
	public string CssClass { get; set; }
	#endregion

	#region Rendering

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		var reason = ConnectionStateDto?.DisconnectionReason;
		if (reason is not null)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "d-flex gap-1 " + CssClass);
			builder.OpenComponent<ElTooltip2>(2);
			builder.AddAttribute(3, "TooltipTemplate", (RenderFragment)(tooltipBuilder =>
			{
				// Each message is HTML-encoded, with null becoming empty, before the messages are
				// joined with a <br>-based separator and emitted as a MarkupString. Message text
				// therefore shows literally, and only the separator is read as markup.
				var messages = reason.Messages.Select(m => WebUtility.HtmlEncode(m.Message ?? ""));
				tooltipBuilder.AddContent(4, new MarkupString(StringExtensions.JoinBy(messages, "<br>----------------<br>")));
			}));
			builder.AddAttribute(5, "ChildContent", (RenderFragment)(contentBuilder =>
			{
				contentBuilder.OpenComponent<ElSeverityIcon>(6);
				contentBuilder.AddComponentParameter(7, "Severity", GetSeverity(ConnectionStateDto));
				contentBuilder.CloseComponent();
			}));
			builder.CloseComponent();
			builder.OpenElement(8, "div");
			builder.AddAttribute(9, "class", "text-nowrap");
			// No null-conditional is needed here, because a non-null reason implies a non-null
			// ConnectionStateDto.
			builder.AddContent(10, ConnectionStateDto.CalculatedDisplayState);
			builder.CloseElement();
			builder.CloseElement();
			return;
		}

		// Each branch uses its own sequence-number range (0–10, 11–16 and 17–21), so the renderer
		// never pairs frames from different branches when the state changes.
		if (ConnectionStateDto?.IsNetworkConnected == true)
		{
			builder.OpenElement(11, "div");
			builder.AddAttribute(12, "class", "d-flex gap-1 text-nowrap " + CssClass);
			builder.OpenComponent<HxIcon>(13);
			builder.AddComponentParameter(14, "CssClass", "el-color-success");
			builder.AddComponentParameter(15, "Icon", FontAwesomeIcon.CircleCheck.MakeSolid());
			builder.CloseComponent();
			builder.AddContent(16, ConnectionStateDto?.CalculatedDisplayState);
			builder.CloseElement();
			return;
		}

		builder.OpenElement(17, "div");
		builder.AddAttribute(18, "class", "d-flex gap-1 text-nowrap " + CssClass);
		builder.OpenComponent<ElSeverityIcon>(19);
		builder.AddComponentParameter(20, "Severity", "error");
		builder.CloseComponent();
		builder.AddContent(21, ConnectionStateDto?.CalculatedDisplayState);
		builder.CloseElement();
	}
	#endregion

	#region Methods

	/// <summary>
	/// MaxBy picks the message with the greatest Severity, and its value is returned as a string
	/// for ElSeverityIcon. When there is no disconnection reason, the result is null.
	/// </summary>
	private string? GetSeverity(ConnectionStateDto dto)
	{
		return dto.DisconnectionReason?.Messages.MaxBy(item => item.Severity)?.Severity.ToString();
	}
	#endregion
}
