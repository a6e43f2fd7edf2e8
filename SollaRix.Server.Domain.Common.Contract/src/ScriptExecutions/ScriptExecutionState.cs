namespace SollaRix.Server.Domain.Common.Contract.ScriptExecutions;

/// <summary>
/// Life cycle of a script execution, in order. The data collector's chain is
/// Created -> QueuedToControllerInProgress -> StartedExecutionOnController &lt;-> PausedExecution ->
/// Finished, Stopped or CancelledByScript (Failed when it is cancelled or lost). The parts of the
/// server name these steps differently: each other name of one step is an alias with the same
/// value, declared right after it (JSON writes the first name of a value). The names that the
/// integration maps one by one (Waiting, WaitingForLogin, Executing, WaitingForStop, Executed,
/// FinishedWithError, ...) are states of their own, placed in order; comparisons by order rely on
/// this order.
/// </summary>
public enum ScriptExecutionState
{
    Created,
    Pending = Created,
    NotStarted = Created,
    CreatedOnService = Created,
    Scheduled = Created,
    QueuedOnTester = Created,
    NotSent = Created,
    Waiting,
    QueuedToControllerInProgress,
    Queued = QueuedToControllerInProgress,
    InProgress = QueuedToControllerInProgress,
    Sent = QueuedToControllerInProgress,
    Preparing = QueuedToControllerInProgress,
    Starting = QueuedToControllerInProgress,
    WaitingForLogin,
    StartedExecutionOnController,
    Running = StartedExecutionOnController,
    RunningPreOpen = StartedExecutionOnController,
    TestOpen = StartedExecutionOnController,
    RunningPost = StartedExecutionOnController,
    ExecutingTestPhase = StartedExecutionOnController,
    Executing,
    PausedExecution,
    Paused = PausedExecution,
    PausedOnTester = PausedExecution,
    WaitingForStop,
    Finished,
    Done = Finished,
    Completed = Finished,
    Success = Finished,
    FinishedSuccessfully = Finished,
    Executed,
    Stopped,
    CancelledByScript,
    Aborted = CancelledByScript,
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
