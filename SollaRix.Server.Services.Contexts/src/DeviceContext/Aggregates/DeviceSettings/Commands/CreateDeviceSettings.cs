/*
 * Command that creates a device's settings, carrying the connection URI, the display name and an
 * optional tester type. DeviceSettingsAggregate normalizes the URI and turns a null Type into
 * TesterType.Unknown.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate.Validators;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Commands;

[BelongsToAggregate(typeof(DeviceSettingsAggregate), true)]
public class CreateDeviceSettings : CommandBase, IChangeDeviceName, IChangeConnectionSetting, IChangeDeviceType
{
    public string ConnectionSetting { get; set; } = default!;
    public string DeviceName { get; set; } = default!;
    public TesterType? Type { get; set; }
}
