/*
 * Renders one row of an experiment's test cell list: a cell bar with link, status icons and
 * badges, channel assignment or selection, multimeter, temperature controller selection and delete
 * button, then a box listing the cell's executions and the scripts it could start. Nearly every
 * branch turns on three inputs: whether the experiment is open, whether the cell was freed early,
 * and whether a channel is assigned. Unassigning a channel sends a command through the injected
 * server connection. Deleting is not done here but handed to the parent through the
 * OnDeleteButtonClick callback.
 */
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Controllers.Contract.Commands;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.Experiments.Controls.Scripts;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Controls.Disgnostics;
using SollaRix.Server.WebUi.Shared.Controls.Links;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.TooltipsAndOthers;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.TestCells;

/// <summary>
/// Component represents a single list item for test cells of a experiment.
/// </summary>
public class ExperimentTestCellItem : ComponentBase
{

	/// <inheritdoc />
	protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
	{
		__builder.OpenElement(0, "div");
		__builder.AddAttribute(1, "class", CssClass);
		__builder.OpenElement(2, "div");
		__builder.AddAttribute(3, "class", "experiment-testcell-item__cell-container");
		__builder.OpenComponent<RenderCounter>(4);
		// The key is built from the cell tag with an "etci-" prefix, so a cell tagged "A1" gets
		// "etci-A1".
		__builder.AddComponentParameter(5, "Key", "etci-" + TestCell.CellTag);
		__builder.AddComponentParameter(6, "Data1", TestCell);
		__builder.CloseComponent();
		// A lock appears as soon as the cell has any execution; the same condition, negated, is
		// what allows the delete button further down.
		if (TestCell.Executions.Any())
		{
			__builder.OpenComponent<HxIcon>(7);
			__builder.AddComponentParameter(8, "Icon", (IconBase)FontAwesomeIcon.Lock);
			__builder.CloseComponent();
		}
		__builder.OpenElement(9, "div");
		__builder.OpenComponent<TestCellLink>(10);
		__builder.AddComponentParameter(11, "ExperimentTestCellDto", TestCell);
		__builder.CloseComponent();
		if (TestCell.HasPatButton)
		{
			__builder.OpenComponent<ElTooltip>(12);
			__builder.AddComponentParameter(13, "Text", "This cell has a PAT-Button");
			__builder.AddAttribute(14, "ChildContent", (RenderFragment)((__builder2) => {
				__builder2.OpenComponent<HxIcon>(15);
				__builder2.AddComponentParameter(16, "Icon", (IconBase)FontAwesomeIcon.Fingerprint);
				__builder2.AddComponentParameter(17, "CssClass", "ms-1 el-color-primary");
				__builder2.CloseComponent();
			}));
			__builder.CloseComponent();
		}
		__builder.CloseElement();
		// A freed cell shows only the "Released" badge here, and the block below skips all channel
		// controls for it.
		if (TestCell.FreedEarly)
		{
			__builder.OpenComponent<ElTooltip>(18);
			__builder.AddComponentParameter(19, "Text", "The cell was removed from the experiment while it was open and running");
			__builder.AddAttribute(20, "ChildContent", (RenderFragment)((__builder2) => {
				__builder2.OpenComponent<ElBadge>(21);
				__builder2.AddComponentParameter(22, "CssClass", "badge-gray");
				__builder2.AddAttribute(23, "ChildContent", (RenderFragment)((__builder3) => {
					__builder3.AddContent(24, "Released");
				}));
				__builder2.CloseComponent();
			}));
			__builder.CloseComponent();
		}
		if (TestCell.FreedEarly == false)
		{
			// Three-way choice while the experiment is open: an assigned channel shows its link
			// and maybe an unassign button; no channel but a PAT button shows an insertion prompt;
			// otherwise the user picks a channel. A closed experiment shows none of these.
			if (TestCell.Channel is not null && IsExperimentOpen)
			{
				__builder.OpenElement(25, "div");
				__builder.OpenComponent<AssignmentLink>(26);
				__builder.AddComponentParameter(27, "ChannelReference", TestCell.Channel);
				__builder.CloseComponent();
				if (!TestCell.HasPatButton && TestCell.Channel is not null)
				{
					// All returns true for an empty list, so a cell with no executions can be
					// unassigned as well as one whose executions have all finished.
					if (TestCell.Executions.All(item => item.ScriptExecutionState.IsFinished()) && TestCell.FreedEarly == false && IsExperimentOpen)
					{
						__builder.OpenComponent<HxButton>(28);
						__builder.AddComponentParameter(29, "Icon", (IconBase)FontAwesomeIcon.ArrowUpFromBracket);
						__builder.AddComponentParameter(30, "Size", (ButtonSize?)ButtonSize.Small);
						__builder.AddComponentParameter(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnChannelUnassignAsync));
						__builder.CloseComponent();
					}
				}
				__builder.CloseElement();
			}
			else if (TestCell.HasPatButton && IsExperimentOpen)
			{
				__builder.AddMarkupContent(32, "<div class=\"el-color-danger text-nowrap\">-- Insert Test Cell --</div>");
			}
			else if (IsExperimentOpen)
			{
				__builder.OpenComponent<ExperimentChannelSelection>(33);
				__builder.AddComponentParameter(34, "TestCellId", TestCell.TestCellId);
				__builder.CloseComponent();
			}
		}
		// Same conditions as the assignment link, so the multimeter only appears for a bound,
		// unreleased cell in an open experiment.
		if (TestCell is {Channel: not null, FreedEarly: false} && IsExperimentOpen)
		{
			__builder.OpenComponent<ExperimentChannelMultimeter>(35);
			__builder.AddComponentParameter(36, "ControllerId", TestCell.Channel.ControllerId);
			__builder.AddComponentParameter(37, "ChannelId", TestCell.Channel.ChannelId);
			__builder.CloseComponent();
		}
		if (TestCell.Channel is not null && IsExperimentOpen && !TestCell.FreedEarly)
		{
			__builder.OpenComponent<ExperimentTemperatureControllerSelection>(38);
			__builder.AddComponentParameter(39, "ControllerId", TestCell.Channel.ControllerId);
			__builder.AddComponentParameter(40, "ChannelId", TestCell.Channel.ChannelId);
			// True when at least one execution is active, letting the selection react to a running
			// script.
			__builder.AddComponentParameter(41, "HasActiveExecutions", TestCell.Executions.Any(i => i.ScriptExecutionState.IsActive()));
			__builder.AddComponentParameter(42, "TemperatureControllerId", TestCell.Channel.TemperatureController?.TemperatureControllerId);
			// A fixed controller passes an empty name; a missing controller passes null through
			// the null-conditional.
			__builder.AddComponentParameter(43, "TemperatureControllerName", TestCell.Channel.TemperatureController?.IsFixed == true ? "" : TestCell.Channel.TemperatureController?.TemperatureControllerName);
			__builder.AddComponentParameter(44, "TemperatureControllerIsFixed", TestCell.Channel.TemperatureController?.IsFixed);
			__builder.AddComponentParameter(45, "NextRequestedTemperature", GetNextTemperatureForThisCell());
			__builder.CloseComponent();
		}
		// Delete is offered only before any execution exists, mirroring the lock icon condition.
		if (IsExperimentOpen && !TestCell.Executions.Any())
		{
			__builder.OpenComponent<HxButton>(46);
			__builder.AddComponentParameter(47, "Icon", (IconBase)FontAwesomeIcon.TrashCan);
			__builder.AddComponentParameter(48, "Color", (ThemeColor?)ThemeColor.None);
			__builder.AddComponentParameter(49, "Size", (ButtonSize?)ButtonSize.Small);
			__builder.AddComponentParameter(50, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDeleteButtonClickInternalAsync));
			__builder.CloseComponent();
		}
		__builder.CloseElement();
		__builder.AddMarkupContent(51, "\n\n\t");
		__builder.OpenElement(52, "div");
		__builder.AddAttribute(53, "class", "experiment-testcell-item__executions-container");
		// The execution list and its framed box are omitted entirely for a cell that has never
		// run.
		if (TestCell.Executions.Any())
		{
			__builder.OpenElement(54, "div");
			__builder.AddAttribute(55, "class", "rounded bg-white border p-2 mt-1 mb-1");
			__builder.OpenComponent<ExperimentTestCellExecutionList>(56);
			__builder.AddComponentParameter(57, "Experiment", Experiment);
			__builder.AddComponentParameter(58, "Group", CellGroup);
			__builder.AddComponentParameter(59, "TestCell", TestCell);
			__builder.CloseComponent();
			__builder.CloseElement();
		}
		// Materialized once so the Any check, the loop and each Last call below don't evaluate the
		// group query again.
		var allowedScripts = CellGroup.GetPotentialRunnableScripts(new[] { TestCell }).ToArray();
		if (allowedScripts.Any())
		{
			__builder.OpenElement(60, "div");
			__builder.AddAttribute(61, "class", "p-2 d-flex flex-wrap gap-2 text-muted");
			__builder.AddMarkupContent(62, "<div>\n\t\t\t\t\tStartable Scripts:\n\t\t\t\t</div>");
			foreach (var script in allowedScripts)
			{
				__builder.OpenElement(63, "div");
				__builder.AddAttribute(64, "class");
				__builder.OpenComponent<ScriptTypeIcon>(65);
				__builder.AddComponentParameter(66, "Script", script);
				__builder.CloseComponent();
				__builder.AddMarkupContent(67, "\n\t\t\t\t\t\t");
				__builder.AddContent(68, script.ScriptName);
				// A comma follows each entry not equal to the final one, so scripts A, B, C read
				// "A, B, C"; an entry equal to the last one also gets no comma.
				if (script != allowedScripts.Last())
				{
					__builder.AddContent(69, ",");
				}
				__builder.CloseElement();
			}
			__builder.CloseElement();
		}
		__builder.CloseElement();
		__builder.CloseElement();
	}

	/// <summary>
	/// Experiment and CellGroup are only passed on to the execution list, and CellGroup also
	/// supplies the startable scripts.
	/// </summary>
	[Parameter]
	public required ExperimentDto Experiment { get; set; }

	[Parameter]
	public required ExperimentCellGroupDto CellGroup { get; set; }

	[Parameter]
	public required ExperimentTestCellDto TestCell { get; set; }

	/// <summary>
	/// Gates all editing controls; when false the row is read-only apart from links and execution
	/// details.
	/// </summary>
	[Parameter]
	public required bool IsExperimentOpen { get; set; }

	[Parameter]
	public EventCallback<ExperimentTestCellDto> OnDeleteButtonClick { get; set; }

	/// <summary>
	/// Applied to the outermost div so the parent can style each row.
	/// </summary>
	[Parameter]
	public string CssClass { get; set; } = string.Empty;

	/// <summary>
	/// Used only to send the unassign command.
	/// </summary>
	[Inject]
	private IErrorHandledServerConnection ServerConnection { get; set; }

	/// <summary>
	/// Takes the first active execution's requested set point; yields null when no execution is
	/// active or that execution has no temperature request.
	/// </summary>
	private double? GetNextTemperatureForThisCell()
	{
		return TestCell.Executions.FirstOrDefault(i => i.ScriptExecutionState.IsActive())?.TemperatureRequest?.SetPointTemperature;
	}

	/// <summary>
	/// The button that calls this is rendered only with a channel, but Channel is read again at
	/// click time, so Guid.Empty is sent if it has become null.
	/// </summary>
	private async Task OnChannelUnassignAsync()
	{
		await ServerConnection.ExecuteAsync(new UnassignTestCellFromChannelCommand
		{
			ChannelId = TestCell.Channel?.ChannelId ?? Guid.Empty,
			ControllerId = TestCell.Channel?.ControllerId ?? Guid.Empty
		}, "unt assign channel").ConfigureAwait(false);
	}

	/// <summary>
	/// Passes this row's cell up so the parent decides how to delete it; with no callback bound,
	/// the invocation does nothing.
	/// </summary>
	private async Task OnDeleteButtonClickInternalAsync()
	{
		await OnDeleteButtonClick.InvokeAsync(TestCell).ConfigureAwait(false);
	}
}
