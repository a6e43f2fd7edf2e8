namespace SollaRix.Server.Contract.Infrastructure.Subscriptions
{
    public enum ReadModelStateEnum
    {
        WaitingForStart,
        Starting,
        CatchingUp,
        Live,
        Stopping,
        Stopped,
        /// <summary>
        /// Error is pinned to 99 so that states added later do not shift its value.
        /// </summary>
        Error = 99
    }
}
