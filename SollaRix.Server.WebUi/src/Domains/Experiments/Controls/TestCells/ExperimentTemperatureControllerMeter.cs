/*
 * Keeps a live subscription to one temperature controller's runtime state, chosen by the
 * TemperatureControllerId parameter, and stores each pushed item for the component's markup to
 * render next to the optional next requested temperature. Every parameter set disposes the
 * previous subscription before opening a new one, and Dispose releases the last one, so the
 * component holds at most one subscription at a time.
 */
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Requests;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Dtos;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.SearchBox;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Havit.Blazor.Components.Web;
using SollaRix.Server.Domain.Controllers.Contract.Commands;
using SollaRix.Server.WebUi.Shared.Navigations;
using SollaRix.Server.WebUi.Shared.Modals;
using Microsoft.Extensions.Logging;
using SollaRix.Server.WebUi.Shared.TooltipsAndOthers;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.TestCells;

public partial class ExperimentTemperatureControllerMeter : ComponentBase, IDisposable
{
    /// <summary>
    /// Handle of the current subscription; stays null until parameters are first set, which is why
    /// both disposals use the null-conditional call.
    /// </summary>
    private IDisposable? _queryDisposable = null;
    private RuntimeTemperatureControllerDto? _temperatureController = null;

    [Parameter, EditorRequired]
    public required Guid TemperatureControllerId { get; set; }

    [Parameter]
    public double? NextRequestedTemperature { get; set; }

    [Inject]
    private ILogger<ExperimentChannelMultimeter> Logger { get; set; } = default!;

    [Inject]
    private IMappedServerConnection ServerConnection { get; set; } = default!;

    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        // Dropping the old subscription first stops a previous TemperatureControllerId from
        // pushing updates into _temperatureController; a re-set with the same id simply
        // resubscribes.
        _queryDisposable?.Dispose();

        _queryDisposable = ServerConnection.Subscribe(new GetTemperatureController { TemperatureControllerId = TemperatureControllerId })
            .SubscribeResult(i =>
            {
                // Results arrive from the subscription rather than from a UI event, so without
                // StateHasChanged Blazor would not re-render with the new item.
                _temperatureController = i.Item;

                StateHasChanged();
            },
            Logger, "subscribe to temperature controller for meter");
    }

    public void Dispose()
    {
        _queryDisposable?.Dispose();
    }
}
