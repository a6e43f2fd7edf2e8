/*
 * Three link buttons: to an experiment's cell group, to the data view of a script execution, and
 * to a tester channel. Each builds its navigation path from ids and its text from names. Each
 * renders nothing when the needed id or reference is missing.
 */
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Navigations;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Shared.Controls.Links;

/// <summary>
/// Link to the cell group of an experiment ("experiment / group"), from the ids and names or from a
/// CellGroupReference; nothing renders without an experiment.
/// </summary>
public class ExperimentLink : ComponentBase
{
	[Parameter] public Guid? ExperimentId { get; set; }
	[Parameter] public string? ExperimentName { get; set; }
	[Parameter] public Guid? CellGroupId { get; set; }
	[Parameter] public string? CellGroupName { get; set; }
	[Parameter] public CellGroupReferenceDto? CellGroupReference { get; set; }
	[Parameter] public string? CssClass { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// Values from CellGroupReference win over the separate parameters, id by id and name by
		// name, so the two sources can be mixed.
		var experimentId = CellGroupReference?.ExperimentId ?? ExperimentId;
		var cellGroupId = CellGroupReference?.CellGroupId ?? CellGroupId;
		// Both the experiment id and the cell group id are needed; with either missing, nothing
		// renders.
		if (experimentId is null || cellGroupId is null)
			return;

		builder.OpenComponent<ElLinkButton>(0);
		builder.AddComponentParameter(1, "Color", ThemeColor.Link);
		builder.AddComponentParameter(2, "Icon", FontAwesomeIcon.Flask);
		builder.AddComponentParameter(3, "CssClass", CssClass);
		builder.AddComponentParameter(4, "NavigationPath", ElNavigationTargets.GetExperimentPageGroupNavigationPath(experimentId.Value, cellGroupId.Value));
		// A missing name shows as an empty side of the slash.
		builder.AddComponentParameter(5, "Text", $"{CellGroupReference?.ExperimentName ?? ExperimentName} / {CellGroupReference?.CellGroupName ?? CellGroupName}");
		builder.CloseComponent();
	}
}

/// <summary>Link to the data view of a script execution; nothing renders without one.</summary>
public class DataViewLink : ComponentBase
{
	[Parameter] public Guid? ScriptExecutionId { get; set; }
	[Parameter] public string? CssClass { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		if (ScriptExecutionId is null)
			return;

		builder.OpenComponent<ElLinkButton>(0);
		builder.AddComponentParameter(1, "Color", ThemeColor.Link);
		builder.AddComponentParameter(2, "Icon", FontAwesomeIcon.ChartLine);
		builder.AddComponentParameter(3, "CssClass", CssClass);
		// The link text is always Data View; only the execution id goes into the path.
		builder.AddComponentParameter(4, "NavigationPath", ElNavigationTargets.GetSingleCellDataViewNavigationPath(ScriptExecutionId.Value));
		builder.AddComponentParameter(5, "Text", "Data View");
		builder.CloseComponent();
	}
}

/// <summary>Link to the channel a test cell is assigned to ("tester / channel"); nothing renders without one.</summary>
public class AssignmentLink : ComponentBase
{
	[Parameter] public ChannelReferenceDto? ChannelReference { get; set; }
	[Parameter] public string? CssClass { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		if (ChannelReference is null)
			return;

		builder.OpenComponent<ElLinkButton>(0);
		builder.AddComponentParameter(1, "Color", ThemeColor.Link);
		builder.AddComponentParameter(2, "Icon", FontAwesomeIcon.Microchip);
		builder.AddComponentParameter(3, "CssClass", CssClass);
		// The path uses the controller and channel ids, and the text shows their names as tester /
		// channel.
		builder.AddComponentParameter(4, "NavigationPath", ElNavigationTargets.GetControllerChannelPageNavigationPath(ChannelReference.ControllerId, ChannelReference.ChannelId));
		builder.AddComponentParameter(5, "Text", $"{ChannelReference.ControllerName} / {ChannelReference.ChannelName}");
		builder.CloseComponent();
	}
}
