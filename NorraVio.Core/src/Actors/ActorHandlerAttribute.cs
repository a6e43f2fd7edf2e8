/*
 * Marks instance methods that Actor.RegisterHandlers registers as message handlers.
 */
namespace NorraVio.Core.Actors
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ActorHandlerAttribute : Attribute
    {
    }
}
