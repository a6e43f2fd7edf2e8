namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;

/// <summary>
/// The ControllerStoppedMessage is sent and marks a String controller as stopped.
/// </summary>
public record ControllerStoppedMessage : DeviceEventBase
{        
}
