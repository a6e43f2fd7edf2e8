namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components;

/// <summary>
/// Command part carrying a channel serial number as a string.
/// </summary>
public interface ISerialNumber : ICommand
{
    string SerialNumber { get; set; }
}
