using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Update;
using SollaRix.Server.PatTester;
using SollaRix.Server.PatTester.Controller;
using SollaRix.Server.PatTester.Controller.Http.Connection;
using SollaRix.Server.PatTester.Controller.RenneTra;
using RenneTra.Client;

namespace SollaRix.Server.Devices;

/// <summary>
/// Creates a channel stream's connection: a RenneTra stream client on the tester's broker, whose
/// items go to the controller's handler.
/// </summary>
public class RenneTraClientConnectionFactory(RenneTra.Shared.IFactory<IStreamClient, StreamClientConfig> streamClientFactory)
    : IFactory<IRenneTraClientConnection, RenneTraClientConnectionConfig>
{
    public IRenneTraClientConnection Create(RenneTraClientConnectionConfig config) =>
        new RenneTraClientConnection(streamClientFactory.Create(new StreamClientConfig
            {
                Name = config.Channel.StreamName,
                ServerUri = config.Connection.MqttServer,
                ClientId = config.Connection.ClientId,
                User = config.Connection.UserName,
                Password = config.Connection.Password
            }).Value,
            config.Channel.ChannelType,
            (item, channelType) => config.Connection.HandleItem(config.Channel, item, channelType));
}

/// <summary>
/// Creates a controller's stream connection, which opens one client connection per channel stream.
/// </summary>
public class RenneTraConnectionFactory(IFactory<IRenneTraClientConnection, RenneTraClientConnectionConfig> clientConnectionFactory)
    : IFactory<IRenneTraConnection, RenneTraConnectionConfig>
{
    public IRenneTraConnection Create(RenneTraConnectionConfig config) =>
        new RenneTraConnection(channel => clientConnectionFactory.Create(new RenneTraClientConnectionConfig(config, channel)));
}

/// <summary>
/// Creates the controller of a registered tester (RenneTraController) with its HTTP connection
/// on the tester's HTTP port. The controller collection is taken when a controller is created, as
/// it creates its controllers through this factory.
/// </summary>
public class ControllerFactory(
    ILogger<RenneTraController> logger,
    IFactory<IConnectionHttp, ConnectionHttpConfiguration> connectionHttpFactory,
    IFactory<IRenneTraConnection, RenneTraConnectionConfig> renneTraConnectionFactory,
    IFactory<IControllerUpdater, SshConnectionParams> updaterFactory,
    Func<IDeviceEventDispatcher> dispatcherFactory,
    IEventResolver resolver,
    Func<IChangeControllerChannels> controllerChannels) : IFactory<IController, ControllerConfiguration>
{
    public IController Create(ControllerConfiguration config) =>
        new RenneTraController(config,
            logger,
            connectionHttpFactory.Create(new ConnectionHttpConfiguration(config.DeviceId,
                new UriBuilder(Uri.UriSchemeHttp, config.ConnectionUri.Host, config.HttpPort).Uri)),
            renneTraConnectionFactory,
            updaterFactory,
            dispatcherFactory(),
            resolver,
            controllerChannels());
}
