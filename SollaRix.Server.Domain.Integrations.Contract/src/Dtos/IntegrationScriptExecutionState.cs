namespace SollaRix.Server.Domain.Integrations.Contract.Dtos
{
    /// <summary>
    /// Queued and Starting come before Running, and Finished, Stopped and Aborted are the end
    /// states.
    /// </summary>
    public enum IntegrationScriptExecutionState
    {
        Queued,
        Starting,
        Running,
        Paused,
        Finished,
        Stopped,
        Aborted,
        // The names the domain's script execution states map to and from, one member each.
        NotSent,
        Sent,
        Waiting,
        WaitingForLogin,
        Executing,
        WaitingForStop,
        Executed,
        FinishedSuccessfully,
        FinishedWithError,
        Failed,
        Inconsistent,
        Incomplete
    }
}
