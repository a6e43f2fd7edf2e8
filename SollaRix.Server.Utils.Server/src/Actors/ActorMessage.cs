#nullable disable
namespace SollaRix.Server.Utils.Server.Actors
{
    /// <summary>
    /// Represents a message sent to an actor, encapsulating the message content, response callback, and error handling action.
    /// </summary>
    /// <remarks>
    /// ActorMessage is used to dispatch communication between actors, supporting asynchronous response handling and error propagation.
    /// The Callback property allows specifying a function to handle the actor's response, while CallbackReturnType can enforce type safety for the expected response.
    /// If the type of the callback does not match the expected return type, OnException is invoked with a descriptive exception.
    /// </remarks>
    public class ActorMessage
    {
        /// <summary>
        /// Gets the message object associated with the current instance.
        /// </summary>
        public object Message { get; init; }

        /// <summary>
        /// Gets the type that the callback returns.
        /// </summary>
        public Type CallbackReturnType { get; init; }

        /// <summary>
        /// Gets the callback action to be executed when the operation is complete.
        /// </summary>
        public Action<object> Callback { get; init; }

        /// <summary>
        /// Gets the action to execute when an exception occurs during processing.
        /// </summary>
        public Action<Exception> OnException { get; init; }
    }
}
