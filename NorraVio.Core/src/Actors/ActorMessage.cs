namespace NorraVio.Core.Actors
{
    /// <summary>
    /// One mailbox entry; callbacks are set only for asks.
    /// </summary>
    public class ActorMessage
    {
        /// <summary>
        /// The <see cref="Actor"/> message itself
        /// </summary>
        /// 
#pragma warning disable IDE0055
        public object Message { get; init; }
#pragma warning restore IDE0055
        /// <summary>
        /// If any value is returned this must be set to the type the actor method is returning.
        /// This is to avoid problems with a <see cref="IControllerRequestFor{TResponse}"/> with different handlers of different types on the same actor.
        /// </summary>
        public Type? CallbackReturnType { get; init; }


        /// <summary>
        /// Receives the value returned by the handler.
        /// </summary>
        public Action<object>? Callback { get; init; }
        /// <summary>
        /// Called with handler or type mismatch errors for asks, replacing the actor's OnException.
        /// </summary>
        public Action<Exception>? OnException { get; init; }
    }
}
