/*
 * Emits an img element whose CSS class comes from the tester type enum value. Nothing renders when
 * no type is set.
 */
using SollaRix.Server.Domain.Common.Contract.Controllers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.Controllers.Controls;

public class ControllerImage : ComponentBase
{
	#region Parameters

	[Parameter]
	public TesterTypeDto? TesterType { get; set; }

	[Parameter]
	public string CssClass { get; set; } = string.Empty;

	[Parameter]
	public string ImageCss { get; set; } = string.Empty;
	#endregion

	#region Rendering

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		if (!TesterType.HasValue)
		{
			return;
		}

		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", CssClass);
		builder.OpenElement(2, "img");
		// No src is set; the element differs only by class. For example, a value named X gives
		// "controller-image__image--X" followed by ImageCss.
		builder.AddAttribute(3, "class", "controller-image__image--" + TesterType.ToString() + " " + ImageCss);
		builder.AddAttribute(4, "alt", "Controller Image");
		builder.CloseElement();
		builder.CloseElement();
	}
	#endregion
}
