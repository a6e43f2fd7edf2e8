/*
 * Renders one card per test cell in TestCellsWithOnlyCellFields. Each card shows an image for the
 * cell's PAT cell type, a caption made of its tag and build number, and a container holding either
 * its composition fields or a placeholder. The fields are drawn by DynamicFieldViewer, which
 * receives this component's EditMode unchanged. When the array has no elements, a single
 * placeholder is rendered instead of any card.
 */
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.WebUi.Shared.Controls.TestCells;
using SollaRix.Server.WebUi.Shared.DynamicFields;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.Composition;

public class TestCellsCompositionViewer : ComponentBase
{
	[Parameter]
	public required ExperimentTestCellDto[] TestCellsWithOnlyCellFields { get; set; }
	[Parameter]
	public bool EditMode { get; set; }

	/// <summary>
	/// Placeholder text, used both for a cell that has no composition fields and for an empty cell
	/// list.
	/// </summary>
	private const string NoComposition = "- No Composition -";

	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		foreach (ExperimentTestCellDto experimentTestCell in TestCellsWithOnlyCellFields)
		{
			__builder.OpenElement(0, "div");
			__builder.AddAttribute(1, "class", "testcells-composition-viewer__testcell-container");
			// The image depends only on TestCellPatCellType, which is nullable and is passed
			// through as is.
			__builder.OpenComponent<TestCellImage>(2);
			__builder.AddComponentParameter(3, "CssClass", (object)"testcells-composition-viewer__image-container");
			__builder.AddComponentParameter(4, "ImageCss", (object)"testcells-composition-viewer__image");
			__builder.AddComponentParameter(5, "PatCellType", (object)RuntimeHelpers.TypeCheck<TestCellPatCellType?>(experimentTestCell.TestCellPatCellType));
			__builder.CloseComponent();
			__builder.AddMarkupContent(6, "\n\n\t\t");
			__builder.OpenElement(7, "div");
			__builder.AddAttribute(8, "class", "testcells-composition-viewer__name border-bottom");
			// The caption is the tag, a " #" separator and the build number, so CellTag "A1" with
			// BuildNumber 3 shows as "A1 #3".
			__builder.AddContent(9, experimentTestCell.CellTag);
			__builder.AddContent(10, " #");
			__builder.AddContent(11, (object)experimentTestCell.BuildNumber);
			__builder.CloseElement();
			__builder.AddMarkupContent(12, "\n\n\t\t");
			__builder.OpenElement(13, "div");
			__builder.AddAttribute(14, "class", "testcells-composition-viewer__dynamic-container");
			// A null Composition makes fields null, so a missing composition and an empty field
			// array both fall through to the placeholder branch.
			IDynamicField[] fields = experimentTestCell.Composition?.Fields;
			if (fields != null && fields.Any())
			{
				__builder.OpenComponent<DynamicFieldViewer>(15);
				__builder.AddComponentParameter(16, "Fields", (object)RuntimeHelpers.TypeCheck(fields));
				__builder.AddComponentParameter(17, "EditMode", (object)RuntimeHelpers.TypeCheck(EditMode));
				__builder.CloseComponent();
			}
			else
			{
				__builder.OpenElement(18, "div");
				__builder.AddAttribute(19, "class", "test-cells-composition-viewer__no-composition");
				__builder.AddContent(20, NoComposition);
				__builder.CloseElement();
			}
			// The first close ends the dynamic container and the second ends the cell container;
			// swapping or dropping either would nest the next card inside this one.
			__builder.CloseElement();
			__builder.CloseElement();
		}
		// Runs after the loop and fires only when the array has no elements, so this placeholder
		// never appears alongside cards.
		if (!TestCellsWithOnlyCellFields.Any())
		{
			__builder.OpenElement(21, "div");
			__builder.AddAttribute(22, "class", "test-cells-composition-viewer__no-composition");
			__builder.AddContent(23, NoComposition);
			__builder.CloseElement();
		}
	}
}
