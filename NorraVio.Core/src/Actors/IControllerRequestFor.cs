namespace NorraVio.Core.Actors;

/// <summary>
/// A request that is answered with a TResponse; Actor.AskAsync and RegisterQuery match handlers by
/// this response type.
/// </summary>
public interface IControllerRequestFor<TResponse> : IControllerRequest
{
}
