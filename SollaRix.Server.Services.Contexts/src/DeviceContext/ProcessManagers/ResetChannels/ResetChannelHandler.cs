/*
 * Handles a reset-channel command in three steps: validation, then a check that the device has a
 * live connection in the shared controller collection, then the reset call on that connection.
 * Both early exits return a failed result that echoes the command's aggregate id and version
 * number. The final result carries only the aggregate id and the status that the connection
 * reports.
 */
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.ProcessManagers.ResetChannels;

public class ResetChannelHandler : IHandleCommand<ResetChannel>
{
    private readonly IControllerCollection _controllerCollection;

    public ResetChannelHandler(IControllerCollection controllerCollection)
	{
		_controllerCollection = controllerCollection;
    }
   
    public async Task<CommandResult> HandleAsync(ResetChannel command)
	{
        var validator = new ResetChannelValidator();
        var result = validator.Validate(command);

        if (!result.IsValid)
        {
            return new CommandResult
            {
                AggregateId = command.AggregateId,
                IsSuccessful = false,
                ValidationResults = result.Errors.Select(item => item.ToValidationResult()).ToList(),
                VersionNumber = command.VersionNumber,
            };
        }

        // Without this check, GetConnection would be asked for a device with no connection. The
        // failure uses the same missing-controller error code as RestartDeviceManager.
        if (_controllerCollection.ConnectionExists(command.DeviceId) == false)
        {
            return new CommandResult
            {
                AggregateId = command.AggregateId,
                IsSuccessful = false,
                ValidationResults = new List<ValidationResult>()
                {
                    new ValidationResult { Severity = ValidationErrorEnumeration.Error, ErrorCode = "12434", ErrorMessage = "Controller does not exist", PropertyName = nameof(command.DeviceId)}
                },
                VersionNumber = command.VersionNumber
            };
        }

        var connection = _controllerCollection.GetConnection(command.DeviceId);
        // The connection is chosen by DeviceId, but the channel to reset is the command's
        // AggregateId. No token is passed, so the call cannot be cancelled from here.
        var status = await connection.ResetChannelAsync(command.AggregateId,CancellationToken.None).ConfigureAwait(false);
       
        return new CommandResult
        {
            AggregateId = command.AggregateId,
            IsSuccessful = status
        };
	}
}
