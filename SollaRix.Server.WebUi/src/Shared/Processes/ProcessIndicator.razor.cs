/*
 * Blazor component that renders one bold line such as "Step 2 of 3: Title" from the Steps array
 * and the CurrentStep among them.
 */
using SollaRix.Server.Utils.Common.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Shared.Processes
{
	public class ProcessIndicator : ComponentBase
	{
		[Parameter, EditorRequired]
		public required ProcessStep[] Steps { get; set; } = Array.Empty<ProcessStep>();

		[Parameter, EditorRequired]
		public required ProcessStep CurrentStep { get; set; }

		[Parameter]
		public string? CssClass { get; set; }

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", CssClass);
			builder.AddAttribute(2, "style", "font-weight: 600");

			builder.OpenElement(3, "span");
			builder.AddMarkupContent(4, "\n\t\tStep ");
			// The index of CurrentStep, matched with ==, plus one gives the step number, so the
			// second of three steps shows "Step 2 of 3".
			builder.AddContent(5, Steps.FindIndexOf(s => s == CurrentStep) + 1);
			builder.AddContent(6, " of ");
			builder.AddContent(7, Steps.Length);
			builder.AddContent(8, ": ");
			builder.AddContent(9, CurrentStep.Title);
			builder.CloseElement();

			builder.CloseElement();
		}
	}
}
