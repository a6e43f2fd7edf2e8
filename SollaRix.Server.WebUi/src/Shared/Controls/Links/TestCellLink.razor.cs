/*
 * Renders a test cell as a link button, taking its data from whichever of three DTO parameters is
 * set, checked in a fixed order: experiment cell, then plain cell, then dashboard cell. Each
 * variant links to the test cell page and adds build text, a channel tooltip or a PAT-Button icon,
 * depending on its DTO. A plain or dashboard cell without a test cell id shows a muted "no
 * PAT-Button" label instead of a link. Helpers are wrapped in regions so their sequence numbers
 * can restart at zero.
 */
using System;
using SollaRix.Server.Domain.Common.Contract.Controllers;
using SollaRix.Server.Domain.Controllers.Contract.Dtos;
using SollaRix.Server.Domain.Controllers.Contract.Dashboard.Dtos;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Navigations;
using SollaRix.Server.WebUi.Shared.TooltipsAndOthers;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Shared.Controls.Links
{
	public class TestCellLink : ComponentBase
	{
		[Parameter] public CellDto? CellDto { get; set; }
		[Parameter] public ExperimentTestCellDto? ExperimentTestCellDto { get; set; }
		[Parameter] public DashboardCellDto? DashboardCellDto { get; set; }
		[Parameter] public string? CssClass { get; set; }
		[Parameter] public bool ShowTooltip { get; set; } = false;

		#region BuildRenderTree
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// The early return after this branch means an experiment cell wins even when CellDto
			// or DashboardCellDto is also set.
			if (ExperimentTestCellDto != null)
			{
				// The channel tooltip needs both ShowTooltip and a channel; otherwise the same
				// links render bare.
				if (ExperimentTestCellDto.Channel != null && ShowTooltip)
				{
					builder.OpenComponent<ElTooltip2>(0);
					builder.AddAttribute(1, "TooltipTemplate", (RenderFragment)RenderChannelInfo);
					builder.AddAttribute(2, "ChildContent", (RenderFragment)RenderExperimentTestCellLinks);
					builder.CloseComponent();
				}
				else
				{
					// The region gives RenderExperimentTestCellLinks its own sequence space, since
					// it numbers from zero here just as it does as tooltip content.
					builder.OpenRegion(3);
					RenderExperimentTestCellLinks(builder);
					builder.CloseRegion();
				}
				return;
			}

			if (CellDto != null)
			{
				// Without a test cell id there is nothing to link to, so only the label is shown.
				if (!CellDto.TestCellId.HasValue)
				{
					builder.OpenRegion(4);
					RenderNoPatButton(builder);
					builder.CloseRegion();
					return;
				}

				builder.OpenComponent<ElLinkButton>(5);
				builder.AddComponentParameter(6, "Color", ThemeColor.Link);
				builder.AddComponentParameter(7, "Icon", FontAwesomeIcon.BatteryEmpty);
				builder.AddComponentParameter(8, "CssClass", CssClass);
				builder.AddComponentParameter(9, "NavigationPath", GetNavigationPath(CellDto.TestCellId));
				// Trimming spaces and '#' drops the separators when the build parts render empty,
				// so "A1 # " becomes "A1".
				builder.AddComponentParameter(10, "Text", $"{CellDto.CellTag} #{CellDto.BuildNumber} {CellDto.BuildName}".Trim(' ', '#'));
				builder.CloseComponent();

				// Here the PAT icon is a sibling after the link, whereas the dashboard variant
				// puts it inside the link's content.
				if (CellDto.HasPatButton)
				{
					builder.OpenRegion(11);
					RenderPatButtonTooltip(builder);
					builder.CloseRegion();
				}
				return;
			}

			if (DashboardCellDto != null)
			{
				if (!DashboardCellDto.TestCellId.HasValue)
				{
					builder.OpenRegion(12);
					RenderNoPatButton(builder);
					builder.CloseRegion();
					return;
				}

				builder.OpenComponent<ElLinkButton>(13);
				builder.AddComponentParameter(14, "Color", ThemeColor.Link);
				builder.AddComponentParameter(15, "Icon", FontAwesomeIcon.BatteryEmpty);
				builder.AddComponentParameter(16, "CssClass", CssClass);
				builder.AddComponentParameter(17, "NavigationPath", GetNavigationPath(DashboardCellDto.TestCellId));
				// ChildContent is used instead of Text so the tag and the optional PAT icon render
				// together inside the link.
				builder.AddAttribute(18, "ChildContent", (RenderFragment)(content =>
				{
					content.AddContent(0, DashboardCellDto.CellTag);
					if (DashboardCellDto.HasPatButton)
					{
						content.OpenRegion(1);
						RenderPatButtonTooltip(content);
						content.CloseRegion();
					}
				}));
				builder.CloseComponent();
			}
		}
		#endregion

		#region render helpers
		private void RenderChannelInfo(RenderTreeBuilder builder)
		{
			// The channel is checked again because this method is handed out as a fragment and
			// guards its own input.
			var channel = ExperimentTestCellDto?.Channel;
			if (channel == null)
			{
				return;
			}

			// Renders the controller type icon, then the controller name with a comma, then the
			// channel name, each name as an inline block.
			builder.OpenComponent<ControllerTypeIcon>(0);
			builder.AddComponentParameter(1, "ControllerType", (TesterTypeDto?)channel.ControllerType);
			builder.CloseComponent();
			builder.AddMarkupContent(2, "\n");
			builder.OpenElement(3, "div");
			builder.AddAttribute(4, "class", "d-inline-block");
			builder.AddContent(5, channel.ControllerName);
			builder.AddContent(6, ",");
			builder.CloseElement();
			builder.AddMarkupContent(7, "\n");
			builder.OpenElement(8, "div");
			builder.AddAttribute(9, "class", "d-inline-block");
			builder.AddContent(10, channel.ChannelName);
			builder.CloseElement();
		}

		private void RenderExperimentTestCellLinks(RenderTreeBuilder builder)
		{
			// This method is only called from the branch that has already checked
			// ExperimentTestCellDto for null.
			var testCell = ExperimentTestCellDto!;
			// Both buttons share one path, so the tag and the build text lead to the same page.
			string navigationPath = ElNavigationTargets.GetTestCellPageNavigationPath(testCell.TestCellId);

			builder.OpenComponent<ElLinkButton>(0);
			builder.AddComponentParameter(1, "Color", ThemeColor.Link);
			builder.AddComponentParameter(2, "Icon", FontAwesomeIcon.BatteryEmpty);
			builder.AddComponentParameter(3, "CssClass", CssClass);
			builder.AddComponentParameter(4, "NavigationPath", navigationPath);
			builder.AddComponentParameter(5, "Text", testCell.CellTag);
			builder.CloseComponent();

			builder.OpenComponent<ElLinkButton>(6);
			builder.AddComponentParameter(7, "Color", ThemeColor.Link);
			builder.AddComponentParameter(8, "CssClass", "ms-1");
			builder.AddComponentParameter(9, "NavigationPath", navigationPath);
			builder.AddAttribute(10, "ChildContent", (RenderFragment)(content =>
				content.AddContent(0, $"#{testCell.BuildNumber} {testCell.BuildName}".Trim())));
			builder.CloseComponent();
		}

		private static void RenderNoPatButton(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "d-flex gap-1");
			builder.OpenElement(2, "span");
			builder.OpenComponent<HxIcon>(3);
			builder.AddComponentParameter(4, "Icon", (IconBase)FontAwesomeIcon.BatteryEmpty);
			builder.CloseComponent();
			builder.CloseElement();
			builder.AddMarkupContent(5, "\n");
			builder.AddMarkupContent(6, "<span class=\"text-muted text-nowrap\">no PAT-Button</span>");
			builder.CloseElement();
		}

		private static void RenderPatButtonTooltip(RenderTreeBuilder builder)
		{
			builder.OpenComponent<ElTooltip2>(0);
			builder.AddComponentParameter(1, "CssClass", "ms-1");
			builder.AddComponentParameter(2, "Text", "This cell has a PAT-Button");
			builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
			{
				content.OpenComponent<HxIcon>(0);
				content.AddComponentParameter(1, "CssClass", "el-color-primary");
				content.AddComponentParameter(2, "Icon", (IconBase)FontAwesomeIcon.Fingerprint);
				content.CloseComponent();
			}));
			builder.CloseComponent();
		}

		/// <summary>
		/// Falls back to the test cell list when no id is given. The shown callers check HasValue
		/// first, so they always get the page path.
		/// </summary>
		private static string GetNavigationPath(Guid? testCellId)
		{
			return testCellId.HasValue
				? ElNavigationTargets.GetTestCellPageNavigationPath(testCellId.Value)
				: ElNavigationTargets.GetTestCellListNavigationPath();
		}
		#endregion
	}
}
