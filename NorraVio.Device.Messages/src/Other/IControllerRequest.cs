namespace NorraVio.Device.Messages.Other;

/// <summary>
/// Marks a message the server sends to a controller; the controller finds its own type of the same
/// name.
/// </summary>
public interface IControllerRequest
{
}

/// <summary>
/// A request the controller answers with a TResponse.
/// </summary>
public interface IControllerRequestFor<TResponse> : IControllerRequest
{
}
