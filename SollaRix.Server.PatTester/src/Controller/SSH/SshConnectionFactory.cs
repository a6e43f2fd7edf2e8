/*
 * Creates one SshControllerUpdater for each set of connection parameters. Every call gets a new
 * logger and a new event dispatcher from the injected delegates. The network service and the SSH
 * admin settings are shared by all updaters. The user name always comes from the admin settings.
 * Only the password can come from the parameters.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Update;
using SollaRix.Server.Contract.Contexts.SystemContext.Services;
using SollaRix.Server.Contract.Infrastructure.Settings;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.PatTester.Controller.SSH;

public class SshConnectionFactory : IFactory<IControllerUpdater, SshConnectionParams>
{
    private readonly Func<ILogger<SshControllerUpdater>> _loggerFactory;
    private readonly Func<IDeviceEventDispatcher> _dispatcherFactory;
    private readonly INetworkService _networkService;
    private readonly IControllerSshAdminSettings _sshAdminSettings;

    public SshConnectionFactory(Func<ILogger<SshControllerUpdater>> loggerFactory,
        Func<IDeviceEventDispatcher> dispatcherFactory,
        INetworkService networkService,
        IControllerSshAdminSettings sshAdminSettings)
    {
        _loggerFactory = loggerFactory;
        _dispatcherFactory = dispatcherFactory;
        _networkService = networkService;
        _sshAdminSettings = sshAdminSettings;
    }

    public IControllerUpdater Create(SshConnectionParams sshConnectionParams)
    {
        // Both delegates are called on every Create call, so each updater gets the instances they
        // return at that moment.
        return new SshControllerUpdater(_loggerFactory(), _dispatcherFactory(), _networkService, CreateSshConnectionConfig(sshConnectionParams));
    }
    private SshConnectionConfig CreateSshConnectionConfig(SshConnectionParams sshConnectionParams)
    {
        // A password that is null, empty or whitespace falls back to the configured admin
        // password. In both branches the port is fixed at 22 and the user name is the admin user
        // name.
        if (string.IsNullOrWhiteSpace(sshConnectionParams.Password))
        {
            return new SshConnectionConfig(sshConnectionParams.DeviceId, sshConnectionParams.Host, _sshAdminSettings.UserName, _sshAdminSettings.Password, 22);
        }

        return new SshConnectionConfig(sshConnectionParams.DeviceId, sshConnectionParams.Host, _sshAdminSettings.UserName, sshConnectionParams.Password, 22);
    }
}
