namespace SollaRix.Server.Contract.Infrastructure.Subscriptions
{
    public enum ReadModelStateEnum
    {
        /// <summary>Registered and waiting for its restore round (see StartReadmodels); the state a
        /// read model is registered in, so it is the default.</summary>
        Wait,
        WaitingForStart,
        Starting,
        CatchingUp,
        Live,
        Stopping,
        Stopped,
        /// <summary>The subscription is being set up.</summary>
        Subscribing,
        /// <summary>The event store ended the subscription (e.g. on shutdown).</summary>
        TerminationSignalReceived,
        /// <summary>The subscription was dropped for good and will not be restarted.</summary>
        Dead,
        /// <summary>
        /// Error is pinned to 99 so that states added later do not shift its value.
        /// </summary>
        Error = 99
    }
}
