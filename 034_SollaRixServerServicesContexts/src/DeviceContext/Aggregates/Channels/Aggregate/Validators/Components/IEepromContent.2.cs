namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components;

/// <summary>
/// Command part carrying the raw EEPROM content of a channel as a string.
/// </summary>
public interface IEepromContent : ICommand
{
    string EepromContent { get; set; }
}
