namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components;

/// <summary>
/// Command part naming the device a command targets by its Guid.
/// </summary>
public interface IDeviceId : ICommand
{
    Guid DeviceId { get; set; }
}
