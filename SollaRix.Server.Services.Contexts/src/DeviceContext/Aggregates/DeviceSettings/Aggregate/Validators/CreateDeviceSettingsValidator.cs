/*
 * Validator for CreateDeviceSettings that combines the shared DeviceName rules with the
 * DeviceConnectionSetting rules. A new device must pass the name checks plus the tcp URI,
 * uniqueness and live connection checks. The connection check makes it asynchronous.
 */
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.DeviceResponses;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Commands;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate.Validators;

public class CreateDeviceSettingsValidator : CommandValidator<CreateDeviceSettings>
{
    public CreateDeviceSettingsValidator(IReadModelReader<DeviceInfo> reader, IControllerCollection controllerCollection, ILogger<CreateDeviceSettingsValidator> logger)
    {
        Include(new DeviceName<CreateDeviceSettings>(reader));
        Include(new DeviceConnectionSetting<CreateDeviceSettings>(reader, controllerCollection, logger));

    }
}
