/*
 * Restart states of a script data collector. NotRequested is zero, so a default value means no
 * restart.
 */
namespace SollaRix.Server.Domain.Measurements.DataCollectors;

public enum ScriptDataCollectorRestartState
{
    NotRequested = 0,
    WaitingForStopToRestart,
    ResetForRestartCompleted
}
