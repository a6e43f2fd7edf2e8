/*
 * One settings object implements both the channel and board interfaces, so both share the same
 * start index, count and data rate.
 */
using NorraVio.Device.Settings;
using NorraVio.Worker.Settings;

namespace NorraVio.Settings;

public class SimulatedChannels : ISimulatedChannelsSettings, ISimulatedBoardSettings
{
    /// <inheritdoc />
    public int StartWithIndex { get; set; }

    /// <inheritdoc />
    public int Count { get; set; }

    /// <inheritdoc />
    public double DataPointsPerSecond { get; set; }
}
