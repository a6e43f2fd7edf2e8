/*
 * Lets the user manage which temperature controller a channel uses: picking one sends an assign
 * command for the ControllerId and ChannelId pair, unassigning sends a command for the same pair,
 * and a link opens the assigned controller's page. Commands go through the server connection with
 * a short label naming the action. Nothing local is updated after a command, so the displayed
 * assignment only changes when the parent passes new parameter values.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Requests;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.SearchBox;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Dtos;
using SollaRix.Server.WebUi.Shared.Icons;
using Microsoft.AspNetCore.Components.Web;
using Havit.Blazor.Components.Web;
using SollaRix.Server.Domain.Controllers.Contract.Commands;
using SollaRix.Server.WebUi.Shared.Navigations;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.TestCells;

public partial class ExperimentTemperatureControllerSelection : ComponentBase
{
    [Parameter, EditorRequired]
    public required Guid ControllerId { get; set; }
    
    [Parameter, EditorRequired]
    public required Guid ChannelId { get; set; }

    [Parameter, EditorRequired]
    public required Guid? TemperatureControllerId { get; set; } = null!;

    [Parameter, EditorRequired]
    public required string? TemperatureControllerName { get; set; } = null!;

    [Parameter, EditorRequired]
    public required bool? TemperatureControllerIsFixed { get; set; } //could be undefined when temperature controller is removed;

    [Parameter]
    public double? NextRequestedTemperature { get; set; }

    [Parameter]
    public bool HasActiveExecutions { get; set; }

    [Inject]
    private IErrorHandledServerConnection ServerConnection { get; set; } = null!;
    
    [Inject]
    private IElNavigationService NavigationService { get; set; } = null!;

    private async Task OnChannelSelectedAsync(RuntimeTemperatureControllerDto temperatureController)
    {
        // Only the picked controller's Id is sent; ControllerId and ChannelId together identify
        // the target channel. Nothing runs after the await, so ConfigureAwait(false) leaves no UI
        // work off the renderer's context.
        await ServerConnection.ExecuteAsync(new AssignTemperatureControllerToChannelCommand
            {
                TemperatureControllerId = temperatureController.Id, 
                ControllerId = ControllerId,
                ChannelId = ChannelId
            },
            "assign temperature controller").ConfigureAwait(false);
    }

    private async Task OpenTemperatureControllersAsync()
    {
	    // Requires an assigned controller: if TemperatureControllerId is null, .Value throws
	    // InvalidOperationException despite the null-forgiving operator.
	    await NavigationService.NavigateToTemperatureControllerPageAsync(TemperatureControllerId!.Value);
    }

    private async Task OnUnassignAsync()
    {
		// Unassigning needs no temperature controller id, because the controller and channel pair
		// alone locates the assignment to clear.
		await ServerConnection.ExecuteAsync(new UnassignTemperatureControllerFromChannelCommand
			{
				ControllerId = ControllerId,
				ChannelId = ChannelId
			},
			"unassign temperature controller").ConfigureAwait(false);
    }
}
