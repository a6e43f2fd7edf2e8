#nullable disable
namespace SollaRix.Server.Utils.Server.Actors
{
    /// <summary>
    /// A registered message handler: the function run for a message, the response type an Ask must
    /// expect (null when any is accepted) and, from 1 on, how many messages of the type are handed
    /// over together.
    /// </summary>
    public class ActorHandlerRegistration
    {
        public ActorHandlerRegistration(Func<object, Task<object>> function, Type expectedReturnType = null, int batchSize = 0)
        {
            Function = function;
            ExpectedReturnType = expectedReturnType;
            BatchSize = batchSize;
        }

        public Func<object, Task<object>> Function { get; }

        public Type ExpectedReturnType { get; }

        public int BatchSize { get; }
    }
}
