/*
 * Collects a controller's overall state: tester type, channels and temperature controllers keyed
 * by Guid, embedded-computer details and servers. Every collection starts empty rather than null.
 */
using NorraVio.Device.Messages.Messages;

namespace NorraVio.Device.State;

public class ControllerState
{
    public TesterType TesterType { get; set; }

    /// <summary>
    /// readonly fixes only the reference, so entries can still be added or removed.
    /// TemperatureControllers, unlike this, can be swapped out whole.
    /// </summary>
    public readonly Dictionary<Guid, ChannelState> Channels = new();

    public EmbeddedComputerState EmbeddedComputer { get; } = new();
    public IList<ServerState> Servers { get; } = new List<ServerState>();
    public Dictionary<Guid, TemperatureControllerState> TemperatureControllers { get; set; } = new();
}

public class EmbeddedComputerState
{
    public string? Hostname { get; set; }

    /// <summary>
    /// Starts as an empty array, so readers can loop over it without a null check.
    /// </summary>
    public string[] IPs { get; set; } = Array.Empty<string>();


    public System.Version? MidevioSoftwareVersion { get; set; }

    public StatisticsDto? Statistics { get; set; }

    public UtilizationState Utilization { get; set; } = new();
}

public class MultiMeterState
{
    public decimal V12 { get; set; }
    public decimal V1R { get; set; }
    public decimal V2R { get; set; }

    public decimal I12 { get; set; }
    public decimal I1R { get; set; }
    public decimal I2R { get; set; }
    
    public DateTimeOffset UpdatedOn { get; set; }

    public Dictionary<string, string> AdditionalData { get; set; } = new();
}

public class ServerState
{
    public Guid ServerId { get; set; }
    /// <summary>
    /// required means every object initializer must set Hostname.
    /// </summary>
    public required string Hostname { get; set; }
    public bool IsConnected { get; set; }

    public string? PatTesterName { get; set; }
}
