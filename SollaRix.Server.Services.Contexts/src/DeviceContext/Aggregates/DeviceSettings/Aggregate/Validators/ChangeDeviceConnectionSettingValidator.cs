/*
 * Validator for ChangeDeviceConnectionSetting that includes the shared DeviceConnectionSetting
 * rules. A new setting must therefore be a tcp URI, unused by other aggregates and reachable
 * through the controller collection. Because of the connection check it has to run asynchronously.
 */
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.DeviceResponses;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Commands;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate.Validators;

public class ChangeDeviceConnectionSettingValidator : CommandValidator<ChangeDeviceConnectionSetting>
{
    public ChangeDeviceConnectionSettingValidator(IReadModelReader<DeviceInfo> reader, IControllerCollection controllerCollection, ILogger<ChangeDeviceConnectionSettingValidator> logger)
    {
        Include(new DeviceConnectionSetting<ChangeDeviceConnectionSetting>(reader, controllerCollection, logger));
    }
}
