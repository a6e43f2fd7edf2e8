namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads;

/// <summary>
/// The body of a controller message: HeaderPayloadMessage&lt;T&gt; carries one, picked by the message's
/// header name.
/// </summary>
public interface IPayload
{
}
