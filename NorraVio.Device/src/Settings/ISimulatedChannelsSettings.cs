/*
 * Read-only settings for simulated channels that give a starting index and a count.
 */
namespace NorraVio.Device.Settings;

public interface ISimulatedChannelsSettings
{
    int StartWithIndex { get; }
    int Count { get; }
}
