/*
 * On each run, this Quartz job writes the server's current version numbers into stored data.
 * First, every registered device gets a DetectControllerVersion command that carries the
 * controller target version. Then every client settings record is sent again through
 * ChangeClientSettings, with its existing values and the current client version. Both loops await
 * each command in turn, so handlers run one at a time. An exception from any handler leaves
 * Execute and skips the items that remain.
 */
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.RegisteredDevices;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Tools;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Queries.ClientSettings;
using Quartz;

namespace SollaRix.Server.Jobs;

public class DetectControllerAndClientVersionNumberJob : IJob
{
    private readonly IHandleCommand<ChangeClientSettings> _changeClientSettingsHandler;
    private readonly IReadModelReader<ClientSettings> _clientSettingsReader;
    private readonly IHandleCommand<DetectControllerVersion> _detectControllerVersionHandler;
    private readonly IReadModelReader<RegisteredDevice> _registeredDeviceReader;
    private readonly IVersionNumber _versionNumber;

    public DetectControllerAndClientVersionNumberJob(IVersionNumber versionNumber,
        IHandleCommand<DetectControllerVersion> detectControllerVersionHandler,
        IReadModelReader<RegisteredDevice> registeredDeviceReader,
        IHandleCommand<ChangeClientSettings> changeClientSettingsHandler,
        IReadModelReader<ClientSettings> clientSettingsReader)
    {
        _versionNumber = versionNumber;
        _detectControllerVersionHandler = detectControllerVersionHandler;
        _registeredDeviceReader = registeredDeviceReader;
        _changeClientSettingsHandler = changeClientSettingsHandler;
        _clientSettingsReader = clientSettingsReader;
    }

    /// <summary>
    /// The Quartz scheduler calls this method, and the context argument is never read. When a
    /// reader returns no rows, its loop sends no commands.
    /// </summary>
    public async Task Execute(IJobExecutionContext context)
    {
        // Devices are always handled before client settings, so a failure among the devices means
        // no client settings are touched in that run.
        foreach (RegisteredDevice registeredDevice in _registeredDeviceReader.Get())
        {
            var command = this.ToNewCommand<DetectControllerVersion>();
            command.IgnoreConcurrency = true;
            // The read model's ResponseId is used as the aggregate id, so each command targets the
            // device that row was read from.
            command.AggregateId = registeredDevice.ResponseId;
            // The target version is fetched again for each device rather than once before the
            // loop.
            command.ControllerTargetVersion = _versionNumber.GetControllerTargetVersionNumber();

            await _detectControllerVersionHandler.HandleAsync(command).ConfigureAwait(false);
        }

        foreach (ClientSettings clientSetting in _clientSettingsReader.Get())
        {
            var command = this.ToNewCommand<ChangeClientSettings>();
            command.AggregateId = clientSetting.ResponseId;
            command.IgnoreConcurrency = true;
            // Every setting except ClientVersion is copied from the stored read model, so the
            // command changes only the client version. Logging and module settings stay as they
            // were.
            command.ModulePath = clientSetting.ModulePath;
            command.LogToConsoleIsActive = clientSetting.LogToConsoleIsActive;
            command.LogEventLevel = clientSetting.LogEventLevel;
            command.LogToAmqpHostName = clientSetting.LogToAmqpHostName;
            command.LogToAmqpIsActive = clientSetting.LogToAmqpIsActive;
            command.LogToAmqpPassword = clientSetting.LogToAmqpPassword;
            command.LogToAmqpUsername = clientSetting.LogToAmqpUsername;
            command.LogToFileIsActive = clientSetting.LogToFileIsActive;
            command.LogToFilePath = clientSetting.LogToFilePath;
            // This is the only value that does not come from the stored record.
            command.ClientVersion = _versionNumber.GetClientVersionNumber();

            await _changeClientSettingsHandler.HandleAsync(command).ConfigureAwait(false);
        }
    }
}
