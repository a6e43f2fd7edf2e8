/*
 * Validator for DeleteDeviceSettings with no rules, so every delete command passes its own
 * validation.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate.Validators;

public class DeleteDeviceValidator : CommandValidator<DeleteDeviceSettings>
{
    public DeleteDeviceValidator()
    {
    }
}
