/*
 * Renders one data view as a navigation link followed by an edit button. The link targets the
 * multi-cell data view path built from the view's Id. Clicking the button runs OnEditClickAsync,
 * which hands the same DataView object to the parent through OnEdit, so the parent decides what
 * editing means.
 */
using System.Threading.Tasks;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Navigations;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.DataView;

public class ExperimentDataViewItem
	: ComponentBase
{
	[Parameter]
	public required ExperimentDataViewDto DataView { get; set; }

	[Parameter]
	public EventCallback<ExperimentDataViewDto> OnEdit { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		#region <div>

		__builder.OpenElement(0, "div");
		__builder.AddAttribute(1, "class", "experiment-dataview-item__container");

		__builder.OpenComponent<ElLinkButton>(2);
		__builder.AddComponentParameter(3, "NavigationPath", ElNavigationTargets.GetMultiCellDataViewNavigationPath(DataView.Id));
		__builder.AddComponentParameter(4, "Icon", FontAwesomeIcon.ChartLine);
		__builder.AddComponentParameter(5, "Color", ThemeColor.Link);
		// The name is passed as ChildContent rather than through a Text parameter.
		__builder.AddAttribute(6, "ChildContent", (RenderFragment)((__builder2) =>
		{
			__builder2.AddContent(7, DataView.Name);
		}));
		__builder.CloseComponent();

		#endregion

		// Literal whitespace between the link and the button, as the markup template would emit
		// it.
		__builder.AddMarkupContent(8, "\n\n\t");

		__builder.OpenComponent<HxButton>(9);
		__builder.AddComponentParameter(10, "Icon", FontAwesomeIcon.PenToSquare);
		// Creating the callback with this as receiver makes this component re-render after the
		// handler finishes.
		__builder.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnEditClickAsync));
		__builder.CloseComponent();

		__builder.CloseElement();
	}

	private async Task OnEditClickAsync()
	{
		// With no parent handler bound, OnEdit is a default EventCallback and InvokeAsync
		// completes without doing anything; nothing follows the await, so leaving the
		// synchronization context has no effect here.
		await OnEdit.InvokeAsync(DataView).ConfigureAwait(false);
	}
}
