namespace SollaRix.Server.Utils.Common.Actors;

/// <summary>
/// A request an actor answers with a <typeparamref name="TResponse"/>; ties the request to the
/// response type an Ask expects.
/// </summary>
public interface IControllerRequestFor<TResponse>;
