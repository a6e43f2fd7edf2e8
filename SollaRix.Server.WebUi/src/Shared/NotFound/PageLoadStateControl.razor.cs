/*
 * Blazor component that fills a page area while its data loads or when it was not found. It shows
 * a centred spinner while loading with no entity yet, a warning icon with NotFoundTitle when not
 * found, and ChildContent otherwise. Renders are gated so they happen only after new parameters
 * arrive.
 */
using SollaRix.Server.WebUi.Shared.Icons;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Shared.NotFound
{
	public class PageLoadStateControl : ComponentBase
	{
		[Parameter]
		public string NotFoundTitle { get; set; } = "Not Found";

		/// <summary>
		/// OnParametersSet sets this and ShouldRender consumes it, so a StateHasChanged call
		/// without new parameters does not re-render.
		/// </summary>
		private bool _shouldRender;

		[Parameter, EditorRequired]
		public PageLoadState State { get; set; }

		[Parameter]
		public object? Entity { get; set; }

		[Parameter]
		public RenderFragment? ChildContent { get; set; }

		protected override void OnParametersSet()
		{
			_shouldRender = true;
		}

		protected override bool ShouldRender()
		{
			if (_shouldRender)
			{
				_shouldRender = false;
				return true;
			}

			return false;
		}

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// A loading state with an entity already present falls through to ChildContent, so
			// existing content stays visible during a reload instead of the spinner replacing it.
			if (State == PageLoadState.IsLoading && Entity == null)
			{
				builder.OpenElement(0, "div");
				builder.AddAttribute(1, "class", "flex-grow-1 d-flex justify-content-center align-items-center");
				builder.AddAttribute(2, "style", "min-height: 200px;");
				builder.OpenComponent<HxSpinner>(3);
				builder.CloseComponent();
				builder.CloseElement();
				return;
			}

			if (State == PageLoadState.NotFound)
			{
				builder.OpenElement(4, "div");
				builder.AddAttribute(5, "class", "flex-grow-1 d-flex justify-content-center align-items-center");
				builder.AddAttribute(6, "style", "min-height: 200px;");

				builder.OpenElement(7, "div");
				builder.AddAttribute(8, "class", "text-center p-2");

				builder.OpenComponent<HxIcon>(9);
				builder.AddComponentParameter(10, "Icon", FontAwesomeIcon.TriangleExclamation);
				builder.AddComponentParameter(11, "CssClass", "fs-1 text-muted mb-3");
				builder.CloseComponent();

				builder.AddMarkupContent(12, "\n\t\t\t");

				builder.OpenElement(13, "h3");
				builder.AddAttribute(14, "class", "text-muted");
				builder.AddContent(15, NotFoundTitle);
				builder.CloseElement();

				builder.CloseElement();
				builder.CloseElement();
				return;
			}

			// Reached for every state except NotFound, and for loading with an entity. A null
			// ChildContent renders nothing.
			builder.AddContent(16, ChildContent);
		}
	}
}
