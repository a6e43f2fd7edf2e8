/*
 * Exposes the rate, in data points per second, for a simulated board.
 */
namespace NorraVio.Worker.Settings;

public interface ISimulatedBoardSettings
{
    double DataPointsPerSecond { get; }
}
