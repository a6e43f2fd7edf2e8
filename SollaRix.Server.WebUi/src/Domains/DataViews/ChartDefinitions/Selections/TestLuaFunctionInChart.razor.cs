/*
 * Renders the stream preview: a loading note while IsLoading is set, nothing for a null or empty
 * Lines, otherwise each line as "f" with its line number as a subscript, followed by its values
 * separated by commas, with ellipsis entries shown as a muted "...".
 */
using Microsoft.AspNetCore.Components;
using SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions.Selections.DataLoaders;

namespace SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions.Selections;

public class TestLuaFunctionInChart : ComponentBase
{
	[Parameter]
	public bool IsLoading { get; set; }

	[Parameter]
	public StreamPreviewLine[]? Lines { get; set; }

	/// <summary>
	/// The integer sequence numbers are fixed per source position so Blazor's render diff can match
	/// elements between renders. Reused numbers inside the loop are expected.
	/// </summary>
	protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
	{
		if (IsLoading)
		{
			__builder.AddMarkupContent(0, "<span class=\"text-muted small\">Loading preview...</span>");
			// Returning early means no lines are shown while loading, even if Lines still holds an
			// earlier result.
			return;
		}
		SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions.Selections.DataLoaders.StreamPreviewLine[] lines = Lines;
		if (lines != null && lines.Length > 0)
		{
			__builder.OpenElement(1, "div");
			__builder.AddAttribute(2, "class", "mt-1 small font-monospace");
			__builder.AddMarkupContent(3, "\n\t\tResults:\n\n");
			SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions.Selections.DataLoaders.StreamPreviewLine[] lines2 = Lines;
			foreach (SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions.Selections.DataLoaders.StreamPreviewLine line in lines2)
			{
				if (line.IsEllipsis)
				{
					__builder.AddMarkupContent(4, "<span class=\"text-muted mx-1\">...</span>");
					continue;
				}
				__builder.OpenElement(5, "span");
				__builder.AddAttribute(6, "class", "me-2");
				__builder.OpenElement(7, "span");
				__builder.AddAttribute(8, "class", "text-muted");
				__builder.AddContent(9, "f");
				__builder.OpenElement(10, "sub");
				__builder.AddContent(11, line.LineNumber);
				__builder.CloseElement();
				__builder.AddContent(12, " = ");
				__builder.CloseElement();
				for (int i = 0; i < line.Values.Length; i++)
				{
					string value = line.Values[i];
					__builder.OpenElement(13, "span");
					__builder.AddContent(14, value);
					__builder.CloseElement();
					// The separator goes between values only, never after the last one.
					if (i < line.Values.Length - 1)
					{
						__builder.AddMarkupContent(15, "<span class=\"text-muted\">,&nbsp;</span>");
					}
				}
				__builder.CloseElement();
			}
			__builder.CloseElement();
		}
	}
}
