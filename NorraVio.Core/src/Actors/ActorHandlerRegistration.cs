/*
 * Bundles a delegate that maps an object to a Task of object with its expected return type and an
 * integer batch size.
 */
namespace NorraVio.Core.Actors;

public record struct ActorHandlerRegistration(
    Func<object, Task<object>> Function,
    Type ExpectedReturnType,
    int BatchSize);
