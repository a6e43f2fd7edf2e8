/*
 * Answers status queries by sending a GetDeviceState message to the controller actor and returning
 * the CompleteControllerDto it replies with.
 */
using NorraVio.Device;
using NorraVio.Device.Messages.Messages;
using NorraVio.Device.Messages.Requests;

namespace NorraVio.Status;

public class StatusService(ILogger<StatusService> logger, ControllerActor controllerState) : IStatusService
{
    private readonly ControllerActor _controllerState = controllerState;
    private readonly ILogger<StatusService> _logger = logger;

    public async Task<CompleteControllerDto> GetStatusAsync()
    {
        // Waits for the actor's reply without resuming on the caller's context.
        return await _controllerState
            .AskAsync<GetDeviceState, CompleteControllerDto>(new GetDeviceState())
            .ConfigureAwait(false);
    }
}
