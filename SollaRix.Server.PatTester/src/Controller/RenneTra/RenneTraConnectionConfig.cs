using SollaRix.Server.Contract.Connections;
using RenneTra.Shared.Data;

namespace SollaRix.Server.PatTester.Controller.RenneTra;

/// <summary>
/// What one controller's stream connection needs: the tester's MQTT broker and its credentials,
/// the client id its stream clients connect with, and the handler each received item of a channel
/// stream is given to.
/// </summary>
public record RenneTraConnectionConfig(
    Guid ClientId,
    Uri MqttServer,
    string UserName,
    string Password,
    Func<RenneTraChannelConfig, StreamItem, ChannelType, Task> HandleItem);

/// <summary>
/// One channel stream of a controller's stream connection.
/// </summary>
public record RenneTraClientConnectionConfig(RenneTraConnectionConfig Connection, RenneTraChannelConfig Channel);
