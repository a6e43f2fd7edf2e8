/*
 * Immutable progress snapshot of one firmware update step, giving the operation, how far along it
 * is, which retry and the time spent.
 */
using NorraVio.Board.Enums;
namespace NorraVio.Board.FirmwareUpdate;

public class UpdateStatus
{
    public UpdateStatus(UpdateOperationType type, double percentageDone, int retry, TimeSpan duration)
    {
        Type = type;
        PercentageDone = percentageDone;
        Retry = retry;
        Duration = duration;
    }

    public UpdateOperationType Type { get; }
    public double PercentageDone { get; }
    public int Retry { get; }
    public TimeSpan Duration { get; }
}
