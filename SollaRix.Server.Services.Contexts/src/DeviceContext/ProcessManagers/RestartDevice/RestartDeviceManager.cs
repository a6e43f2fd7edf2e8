/*
 * Restarts a device over its live connection. The command is validated, the device is looked up in
 * the shared controller collection by the command's AggregateId, and RestartAsync is awaited on
 * the connection found. A missing or null connection produces a failed result with one error entry
 * and the command's version number.
 */
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.ProcessManagers.RestartDevice;

public class RestartDeviceManager : IHandleCommand<RestartDevice>
{
    private readonly IControllerCollection _controllerCollection;

    public RestartDeviceManager(IControllerCollection controllerCollection)
	{
		_controllerCollection = controllerCollection;
    }
   
    public async Task<CommandResult> HandleAsync(RestartDevice command)
	{
        var validator = new RestartDeviceValidator();
        var result = validator.Validate(command);

        if (!result.IsValid)
        {
            return new CommandResult
            {
                AggregateId = command.AggregateId,
                IsSuccessful = false,
                ValidationResults = result.Errors.Select(item => item.ToValidationResult()).ToList(),
                VersionNumber = command.VersionNumber
            };
        }

        // AggregateId serves as the device key here, so the same id is used for the lookup, the
        // error's PropertyName and the result.
        if (_controllerCollection.ConnectionExists(command.AggregateId) == false)
        {
            return new CommandResult
            {
                AggregateId = command.AggregateId,
                IsSuccessful = false,
                ValidationResults = new List<ValidationResult>()
            {
                new ValidationResult { Severity = ValidationErrorEnumeration.Error, ErrorCode = "12434", ErrorMessage = "Controller does not exist", PropertyName = nameof(command.AggregateId)}
            },
                VersionNumber = command.VersionNumber
            };
        }

        var connection = _controllerCollection.GetConnection(command.AggregateId);

        // Covers a connection that is registered but comes back null. It is reported with its own
        // error code so it can be told apart from a missing controller.
        if (connection is null)
        {
            return new CommandResult
            {
                AggregateId = command.AggregateId,
                IsSuccessful = false,
                ValidationResults = new List<ValidationResult>()
            {
                new ValidationResult { Severity = ValidationErrorEnumeration.Error, ErrorCode = "12435", ErrorMessage = "Controller is null", PropertyName = nameof(command.AggregateId)}
            },
                VersionNumber = command.VersionNumber
            };
        }

        await connection.RestartAsync(CancellationToken.None).ConfigureAwait(false);

        // IsSuccessful is set to true without a check because RestartAsync returns no status; an
        // exception from it propagates to the caller instead.
        return new CommandResult
        {
            AggregateId = command.AggregateId,
            IsSuccessful = true   
        };
	}
}
