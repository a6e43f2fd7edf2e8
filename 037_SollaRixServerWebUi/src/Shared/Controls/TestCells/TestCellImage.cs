using SollaRix.Server.Domain.Common.Contract.TestCells;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Shared.Controls.TestCells;

/// <summary>
/// The picture of a test cell by its PAT cell type, drawn as ControllerImage draws a tester (a class per type);
/// with ShowCellType the type's name is written below it.
/// </summary>
public class TestCellImage : ComponentBase
{
	[Parameter] public TestCellPatCellType? PatCellType { get; set; }
	[Parameter] public string CssClass { get; set; } = string.Empty;
	[Parameter] public string ImageCss { get; set; } = string.Empty;
	[Parameter] public bool ShowCellType { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		if (!PatCellType.HasValue)
			return;

		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", CssClass);
		builder.OpenElement(2, "img");
		builder.AddAttribute(3, "class", "test-cell-image__image--" + PatCellType + " " + ImageCss);
		builder.AddAttribute(4, "alt", "Test Cell Image");
		builder.CloseElement();
		if (ShowCellType)
		{
			builder.OpenElement(5, "div");
			builder.AddAttribute(6, "class", "text-muted text-center");
			builder.AddContent(7, PatCellType.ToString());
			builder.CloseElement();
		}
		builder.CloseElement();
	}
}
