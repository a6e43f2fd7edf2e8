/*
 * Stream result events; values 0 to 3 are set apart from 1000 and 2000.
 */
namespace NorraVio.Device.Messages.Scripts.Commands
{
    public enum StreamDataResultEvent
    {
        Started = 0,
        Live = 1,
        EndOfFile = 2,
        PausedScript = 3,
        StoppedOrLostConnection = 1000,
        ContinueConnection = 2000
    }
}
