/*
 * Validator for ChangeDeviceName that reuses the shared DeviceName rule set. It passes the device
 * read-model reader into that rule set, so the same name rules apply as on creation.
 */
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.DeviceResponses;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate.Validators;

public class ChangeDeviceNameValidator : CommandValidator<ChangeDeviceName>
{
    public ChangeDeviceNameValidator(IReadModelReader<DeviceInfo> reader)
    {
        Include(new DeviceName<ChangeDeviceName>(reader));
    }
}
