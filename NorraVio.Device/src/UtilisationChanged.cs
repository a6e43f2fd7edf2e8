using NorraVio.Device.Messages.Messages;

namespace NorraVio.Device;

/// <summary>
/// The hardware monitor's sample of the controller computer; utilisations are fractions of 1.
/// </summary>
public sealed record UtilisationChanged
{
    public double CpuUtilisation { get; init; }
    public double CpuTemperature { get; init; }
    public double HddUtilisation { get; init; }
    public double RamUtilisation { get; init; }
    public StatisticsDto? Statistics { get; init; }
}
