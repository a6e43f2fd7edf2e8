/*
 * Serves /documentation/testcell and shows one Hint picked by the tag query value. Only "celltag"
 * and "celltype" map to a fixed header and text; any other or missing tag renders nothing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Documentation;

[Route("/documentation/testcell")]
public class Testcell : ComponentBase
{
	[Parameter]
	[SupplyParameterFromQuery(Name = "tag")]
	public string Tag { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// Each branch has its own sequence numbers, so the two Hint instances stay distinct when
		// the tag changes.
		switch (Tag)
		{
			case "celltag":
				builder.OpenComponent<Hint>(0);
				builder.AddComponentParameter(1, nameof(Hint.Header), "Cell Tag");
				builder.AddComponentParameter(2, nameof(Hint.Text), "This is the tag of the cell.");
				builder.CloseComponent();
				break;
			case "celltype":
				builder.OpenComponent<Hint>(3);
				builder.AddComponentParameter(4, nameof(Hint.Header), "Cell Type");
				builder.AddComponentParameter(5, nameof(Hint.Text), "This is the type the cell.");
				builder.CloseComponent();
				break;
		}
	}
}
