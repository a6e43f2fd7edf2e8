/*
 * Renders the frame around an experiment page. Unless DisableExperiment is set, it draws a
 * two-panel splitter: the left panel holds the experiment outline tree and an optional widget
 * area, and the right panel holds ChildContent in a scroll container. When DisableExperiment is
 * set, it draws only the scroll container with ChildContent. The parameters pass unchanged into
 * child components: the selected ids reach the outline tree, and the two CSS class parameters
 * reach the scroll container in both layouts. A RenderCounter sits at each nesting level, keyed by
 * the page type plus a position suffix and given Experiment and SelectedGroupId.
 */
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.WebUi.Domains.Navigations;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Controls.Disgnostics;
using SollaRix.Server.WebUi.Shared.Controls.Splitters;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.ExperimentContexts;

public class ExperimentContextWrapper : ComponentBase
{
	/// <summary>
	/// Required, because every RenderCounter key is built from it, so each page type gets its own
	/// keys. For example, page type X gives "experiment-context-wrapper-X" at the top and
	/// "experiment-context-wrapper-fp-X" in the first panel.
	/// </summary>
	[Parameter, EditorRequired]
	public required ExperimentContextPage CurrentPageType { get; set; }

	/// <summary>
	/// May be null; the left panel then skips the bordered outline box and shows only
	/// WidgetTemplate, if one is set.
	/// </summary>
	[Parameter]
	public ExperimentDto? Experiment { get; set; }

	/// <summary>
	/// When true, the splitter, the outline tree and WidgetTemplate are all dropped, but
	/// ChildContent is still rendered inside the scroll container.
	/// </summary>
	[Parameter]
	public bool DisableExperiment { get; set; }

	[Parameter]
	public Guid? SelectedGroupId { get; set; }

	[Parameter]
	public Guid? SelectedTestCellId { get; set; }

	[Parameter]
	public Guid? SelectedScriptId { get; set; }

	[Parameter]
	public RenderFragment? ChildContent { get; set; }

	[Parameter]
	public RenderFragment? WidgetTemplate { get; set; }

	/// <summary>
	/// Both scroll CSS parameters default to empty and are applied in both branches, so callers
	/// style the content area the same way whichever layout is chosen.
	/// </summary>
	[Parameter]
	public string CssClassScrollContainer { get; set; } = String.Empty;

	[Parameter]
	public string CssClassScrollContent { get; set; } = String.Empty;

	/// <summary>
	/// Each sequence number is a constant tied to one source position and is unique across both
	/// branches (the else branch uses 53 to 57). The diff between renders matches frames by these
	/// numbers, so reusing or reordering them would mismatch frames on update.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		__builder.OpenComponent<RenderCounter>(0);
		__builder.AddComponentParameter(1, nameof(RenderCounter.Key), $"experiment-context-wrapper-{this.CurrentPageType}");
		// Data1 and Data2 are passed by string name rather than nameof, so they must match
		// RenderCounter's property names exactly.
		__builder.AddComponentParameter(2, "Data1", this.Experiment);
		__builder.AddComponentParameter(3, "Data2", this.SelectedGroupId);
		__builder.CloseComponent();

		if (!this.DisableExperiment)
		{
			__builder.OpenElement(4, "div");
			__builder.AddAttribute(5, "class", "d-flex align-items-stretch gap-1 flex-grow-1");

			__builder.OpenComponent<ElSplitter>(6);
			// The splitter Id is the same fixed string for every page type. The initial position
			// and collapse threshold are passed as doubles, as the d suffix shows.
			__builder.AddComponentParameter(7, nameof(ElSplitter.Id), "experiment/general");
			__builder.AddComponentParameter(8, nameof(ElSplitter.InitialPosition), 300d);
			__builder.AddComponentParameter(9, nameof(ElSplitter.CollapseThreshold), 200d);
			__builder.AddComponentParameter(10, nameof(ElSplitter.CssClassFirstPanel), "d-flex flex-column gap-1");
			__builder.AddComponentParameter(11, nameof(ElSplitter.CssClassSecondPanel), "d-flex flex-column");

			__builder.AddComponentParameter(12, nameof(ElSplitter.FirstPanel), (RenderFragment)((__builder2) =>
			{
				__builder2.OpenComponent<RenderCounter>(13);
				__builder2.AddComponentParameter(14, nameof(RenderCounter.Key), $"experiment-context-wrapper-fp-{this.CurrentPageType}");
				__builder2.AddComponentParameter(15, "Data1", this.Experiment);
				__builder2.AddComponentParameter(16, "Data2", this.SelectedGroupId);
				__builder2.CloseComponent();

				// The outline box needs an experiment to show its tree, so it is omitted entirely
				// while Experiment is null.
				if (this.Experiment is not null)
				{
					__builder2.OpenElement(17, "div");
					__builder2.AddAttribute(18, "class", "border rounded p-2 d-flex flex-column gap-2 flex-grow-1 bg-white");
					__builder2.OpenComponent<ScrollBarEnabledFullSizeDiv>(19);
					__builder2.AddComponentParameter(20, nameof(ScrollBarEnabledFullSizeDiv.ChildContent), (RenderFragment)((__builder3) =>
					{
						__builder3.OpenComponent<MainNavigationExperimentOutlineTree>(21);
						__builder3.AddComponentParameter(22, nameof(MainNavigationExperimentOutlineTree.Experiment), this.Experiment);
						__builder3.AddComponentParameter(23, nameof(MainNavigationExperimentOutlineTree.CurrentPageType), this.CurrentPageType);
						__builder3.AddComponentParameter(24, nameof(MainNavigationExperimentOutlineTree.SelectedGroupId), this.SelectedGroupId);
						__builder3.AddComponentParameter(25, nameof(MainNavigationExperimentOutlineTree.SelectedScriptId), this.SelectedScriptId);
						__builder3.AddComponentParameter(26, nameof(MainNavigationExperimentOutlineTree.SelectedTestCellId), this.SelectedTestCellId);
						__builder3.CloseComponent();
					}));
					__builder2.CloseComponent();

					// This empty flex-grow-1 div follows the scroll container inside the bordered
					// box and takes up any leftover vertical space.
					__builder2.AddMarkupContent(27, "\n\n\t\t\t\t\t\t<div class=\"flex-grow-1\"></div>");

					__builder2.CloseElement();
				}

				// Checked separately from Experiment, so a widget still appears below the outline
				// area when no experiment is loaded.
				if (this.WidgetTemplate is not null)
				{
					__builder2.OpenElement(28, "div");
					__builder2.AddContent(29, this.WidgetTemplate);
					__builder2.CloseElement();
				}
			}));

			// The second panel nests ChildContent in a flex-grow-1 div and then in a scroll
			// container that carries the caller's CSS classes.
			__builder.AddComponentParameter(30, nameof(ElSplitter.SecondPanel), (RenderFragment)((__builder2) =>
			{
				__builder2.OpenComponent<RenderCounter>(31);
				__builder2.AddComponentParameter(32, nameof(RenderCounter.Key), $"experiment-context-wrapper-sp-{this.CurrentPageType}");
				__builder2.AddComponentParameter(33, "Data1", this.Experiment);
				__builder2.AddComponentParameter(34, "Data2", this.SelectedGroupId);
				__builder2.CloseComponent();

				__builder2.AddMarkupContent(35, "\n\t\t\t\t");
				__builder2.OpenElement(36, "div");
				__builder2.AddAttribute(37, "class", "flex-grow-1");
				__builder2.OpenComponent<RenderCounter>(38);
				__builder2.AddComponentParameter(39, nameof(RenderCounter.Key), $"experiment-context-wrapper-scroll-outer-{this.CurrentPageType}");
				__builder2.AddComponentParameter(40, "Data1", this.Experiment);
				__builder2.AddComponentParameter(41, "Data2", this.SelectedGroupId);
				__builder2.CloseComponent();
				__builder2.AddMarkupContent(42, "\n\t\t\t\t\t");
				__builder2.OpenComponent<ScrollBarEnabledFullSizeDiv>(43);
				__builder2.AddComponentParameter(44, nameof(ScrollBarEnabledFullSizeDiv.CssClass), this.CssClassScrollContainer);
				__builder2.AddComponentParameter(45, nameof(ScrollBarEnabledFullSizeDiv.CssClassContent), this.CssClassScrollContent);
				__builder2.AddComponentParameter(46, nameof(ScrollBarEnabledFullSizeDiv.ChildContent), (RenderFragment)((__builder3) =>
				{
					__builder3.OpenComponent<RenderCounter>(47);
					__builder3.AddComponentParameter(48, nameof(RenderCounter.Key), $"experiment-context-wrapper-scroll-inner-{this.CurrentPageType}");
					__builder3.AddComponentParameter(49, "Data1", this.Experiment);
					__builder3.AddComponentParameter(50, "Data2", this.SelectedGroupId);
					__builder3.CloseComponent();
					__builder3.AddMarkupContent(51, "\n\t\t\t\t\t\t");
					// ChildContent may be null; AddContent with a null fragment adds nothing.
					__builder3.AddContent(52, this.ChildContent);
				}));
				__builder2.CloseComponent();
				__builder2.CloseElement();
			}));

			__builder.CloseComponent();

			__builder.CloseElement();
		}
		else
		{
			// The disabled layout has no splitter and no RenderCounter, only the scrollable
			// wrapper around ChildContent.
			__builder.OpenComponent<ScrollBarEnabledFullSizeDiv>(53);
			__builder.AddComponentParameter(54, nameof(ScrollBarEnabledFullSizeDiv.CssClass), this.CssClassScrollContainer);
			__builder.AddComponentParameter(55, nameof(ScrollBarEnabledFullSizeDiv.CssClassContent), this.CssClassScrollContent);
			__builder.AddComponentParameter(56, nameof(ScrollBarEnabledFullSizeDiv.ChildContent), (RenderFragment)((__builder2) =>
			{
				__builder2.AddContent(57, this.ChildContent);
			}));
			__builder.CloseComponent();
		}
	}
}
