/*
 * Runs when a notification reports all read models live: it replays the startup imports, then
 * refreshes device and client version data. The master-data folder is imported first, then the
 * composer folder only when enabled, and a failed result from either stops everything after it.
 * Next, every registered device gets a DetectControllerVersion command with the controller target
 * version. Finally, every client settings entry is re-sent with its existing values plus the
 * current client version and build date.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.RegisteredDevices;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Tools;
using SollaRix.Server.Contract.Notification.Internal.Readmodel;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Queries.ClientSettings;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.SystemContext.ProcessManagers.ImportProcess;

/// <summary>
/// MediatR handler for AllReadmodelsLive, so the imports start only once the Import read model,
/// which the manager reads for its resume point, is live.
/// </summary>
public class ImportStarter : INotificationHandler<AllReadmodelsLive>
{
    private readonly ILogger<ImportStarter> _logger;
    private readonly ImportSettings _importSettings;
    private readonly IHandleCommand<CheckImport> _importProcessManager;
    private readonly IHandleCommand<ChangeClientSettings> _changeClientSettingsHandler;
    private readonly IReadModelReader<ClientSettings> _clientSettingsReader;
    private readonly IHandleCommand<DetectControllerVersion> _detectControllerVersionHandler;
    private readonly IReadModelReader<RegisteredDevice> _registeredDeviceReader;
    private readonly IVersionNumber _versionNumber;

    public ImportStarter(ILogger<ImportStarter> logger, ImportSettings importSettings, IHandleCommand<CheckImport> importProcessManager, IVersionNumber versionNumber, IHandleCommand<DetectControllerVersion> detectControllerVersionHandler, IReadModelReader<RegisteredDevice> registeredDeviceReader,
        IHandleCommand<ChangeClientSettings> changeClientSettingsHandler, IReadModelReader<ClientSettings> clientSettingsReader)
    {
        _logger = logger;
        _importSettings = importSettings;
        _importProcessManager = importProcessManager;
        _changeClientSettingsHandler = changeClientSettingsHandler;
        _clientSettingsReader = clientSettingsReader;
        _detectControllerVersionHandler = detectControllerVersionHandler;
        _registeredDeviceReader = registeredDeviceReader;
        _versionNumber = versionNumber;
    }

    public async Task Handle(AllReadmodelsLive notification, CancellationToken cancellationToken)
    {
        // A fixed aggregate id means each start finds the same Import aggregate and resumes after
        // the last version it processed; IgnoreConcurrency is set on this and every later command
        // here.
        var result= await _importProcessManager.HandleAsync(new CheckImport
        {
            AggregateId = new Guid("10301367-6c65-412e-8065-75e607038142"), IsValidated = true, Path = Path.Combine(_importSettings.ImportFolder, "MasterData"), IgnoreConcurrency = true
        }).ConfigureAwait(false);
        
        _logger.LogTrace("Imports imported -> {@Result}", result);
        
        // A failed master-data result ends the handler before the composer import and the version
        // updates run.
        if(result.IsSuccessful == false)
            return;

        if (_importSettings.ImportComposers)
        {
            // Composer imports use their own fixed aggregate id, so their progress is tracked
            // separately from master data.
            result= await _importProcessManager.HandleAsync(new CheckImport
            {
                AggregateId = new Guid("BDDAC229-3AE0-40E4-B5A5-71C667D0C6B2"), IsValidated = true, Path = Path.Combine(_importSettings.ImportFolder, "Composers"), IgnoreConcurrency = true
            }).ConfigureAwait(false);
        
            _logger.LogTrace("Imports imported -> {@Result}", result);
            
            if(result.IsSuccessful == false)
                return;
        }
        else
        {
            _logger.LogWarning("Skipping import of Composers");
        }
        
        // The results of the per-device commands are not checked, and every device gets the same
        // target version.
        foreach (var item in _registeredDeviceReader.Get())
        {
            // The command comes from the ToNewCommand extension and is then given the device id
            // and the target version.
            var command = this.ToNewCommand<DetectControllerVersion>();
            command.IgnoreConcurrency = true;
            command.AggregateId = item.ResponseId;
            command.ControllerTargetVersion = _versionNumber.GetControllerTargetVersionNumber();
            await _detectControllerVersionHandler.HandleAsync(command).ConfigureAwait(false);
            _logger.LogTrace("ImportStarter detected ControllerVersion {Version}", _versionNumber.GetControllerTargetVersionNumber());
        }
        
        // Re-sends each client settings entry unchanged except for client version and build date,
        // so the stored settings pick up the running client's values.
        foreach (var item in _clientSettingsReader.Get())
        {
            var command = this.ToNewCommand<ChangeClientSettings>();
            command.AggregateId = item.ResponseId;
            command.IgnoreConcurrency = true;

            command.ModulePath = item.ModulePath;
            command.LogToConsoleIsActive = item.LogToConsoleIsActive;
            command.LogEventLevel = item.LogEventLevel;
            command.LogToAmqpHostName = item.LogToAmqpHostName;
            command.LogToAmqpIsActive = item.LogToAmqpIsActive;
            command.LogToAmqpPassword = item.LogToAmqpPassword;
            command.LogToAmqpUsername = item.LogToAmqpUsername;
            command.LogToFileIsActive = item.LogToFileIsActive;
            command.LogToFilePath = item.LogToFilePath;
            // Only these two values come from the running build; the logging fields above are
            // copied from the read model.
            command.ClientVersion = _versionNumber.GetClientVersionNumber();
            command.ClientBuildDate = _versionNumber.GetClientBuildDate();
            
            await _changeClientSettingsHandler.HandleAsync(command).ConfigureAwait(false);
            _logger.LogTrace("ImportStarter detected ClientVersion {Version}", _versionNumber.GetClientVersionNumber());
        }
    }
}
