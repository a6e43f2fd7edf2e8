namespace SollaRix.Server.Domain.Common.Contract.ScriptExecutions;

/// <summary>
/// Life cycle of a script execution, in order: waiting and queued states, running states, paused
/// states, then the final states. The parts of the server name the steps differently, so every
/// name is its own member; comparisons by order rely on this order.
/// </summary>
public enum ScriptExecutionState
{
    Created,
    NotStarted,
    Pending,
    Waiting,
    Scheduled,
    CreatedOnService,
    NotSent,
    Queued,
    QueuedToControllerInProgress,
    Sent,
    Preparing,
    Starting,
    WaitingForLogin,
    QueuedOnTester,
    RunningPreOpen,
    StartedExecutionOnController,
    Running,
    InProgress,
    Executing,
    ExecutingTestPhase,
    TestOpen,
    RunningPost,
    Paused,
    PausedExecution,
    PausedOnTester,
    WaitingForStop,
    Finished,
    Done,
    Completed,
    Success,
    FinishedSuccessfully,
    Executed,
    Stopped,
    Aborted,
    CancelledByScript,
    Failed,
    FinishedWithError,
    BrokenImport,
    Inconsistent,
    Incomplete,
    ReadyToBeRemoved,
}

public static class ScriptExecutionStateRules
{
    /// <summary>
    /// Ended in any way: finished, stopped, aborted or failed.
    /// </summary>
    public static bool IsFinished(this ScriptExecutionState state) => state >= ScriptExecutionState.Finished;

    /// <summary>
    /// Handed to a tester and not yet ended.
    /// </summary>
    public static bool IsActive(this ScriptExecutionState state) =>
        state is >= ScriptExecutionState.Queued and < ScriptExecutionState.Finished;

    /// <summary>
    /// Not yet ended and no stop requested, so a stop still has an effect.
    /// </summary>
    public static bool IsStoppable(this ScriptExecutionState state) => state < ScriptExecutionState.WaitingForStop;

    /// <summary>
    /// Running or paused on the tester, so its Lua can be changed while it runs.
    /// </summary>
    public static bool IsLiveUpdateable(this ScriptExecutionState state) =>
        state is >= ScriptExecutionState.RunningPreOpen and <= ScriptExecutionState.PausedOnTester;
}
