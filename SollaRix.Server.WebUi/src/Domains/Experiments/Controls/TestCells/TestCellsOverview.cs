/*
 * Renders a container div holding one tooltip-enabled TestCellLink per test cell, in array order,
 * each wrapped in its own div.
 */
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.WebUi.Shared.Controls.Links;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.TestCells;

public class TestCellsOverview : ComponentBase
{
	/// <summary>
	/// Must be non-null; an empty array renders only the container.
	/// </summary>
	[Parameter]
	public required ExperimentTestCellDto[] TestCells { get; set; }

	[Parameter]
	public string? CssClass { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		__builder.OpenElement(0, "div");
		// CssClass is appended after a space; a null value concatenates as empty and leaves only
		// the trailing space.
		__builder.AddAttribute(1, "class", "testcells-overview__container " + this.CssClass);

		// Sequence numbers 2 to 5 repeat on every iteration and no key is set, so links are
		// matched to test cells by position between renders.
		foreach (var testCell in this.TestCells)
		{
			__builder.OpenElement(2, "div");
			__builder.OpenComponent<TestCellLink>(3);
			// Parameters are passed by string name, so they must match TestCellLink's property
			// names exactly.
			__builder.AddComponentParameter(4, "ExperimentTestCellDto", testCell);
			__builder.AddComponentParameter(5, "ShowTooltip", true);
			__builder.CloseComponent();
			__builder.CloseElement();
		}

		__builder.CloseElement();
	}


}
