/*
 * Actor that handles controller maintenance messages. Shutdown, factory reset and software restart
 * start shell scripts, and certificate requests are passed to CertificatesService. Failures in any
 * handler are logged by OnException with a shortened message.
 */
using NorraVio.Core.Actors;
using NorraVio.Core.Extensions;
using NorraVio.HardwareMonitor.Bash;
using Microsoft.Extensions.Logging;
using NorraVio.Maintenance.Certificates;
using NorraVio.Maintenance.Messages.Commands;
using System.Reactive.Disposables;

namespace NorraVio.Maintenance;

public class MaintenanceActor(
    ILogger<MaintenanceActor> logger,
    CertificatesService certificatesService,
    Func<IBashExecute> executorFactory)
    : Actor(logger)
{
    private readonly ILogger<MaintenanceActor> _logger = logger;
    private readonly CertificatesService _certificatesService = certificatesService;
    private readonly Func<IBashExecute> _executorFactory = executorFactory;
    private readonly CompositeDisposable _disposable = [];

    [ActorHandler]
    private async Task HandleAsync(ShutdownControllerCommand i)
    {
        // Each call takes a fresh executor from the factory. nohup with a trailing & starts the
        // script in the background and appends its output to /tmp/nohup.log, so the command
        // returns without waiting for the script to finish.
        await _executorFactory().ExecuteAsync("nohup /usr/bin/norravio/shutdown.sh  &>> /tmp/nohup.log &", 100)
            .ConfigureAwait(false);
    }

    [ActorHandler]
    private async Task HandleAsync(FactoryResetAndRestartControllerCommand i)
    {
        await _executorFactory().ExecuteAsync("nohup /usr/bin/norravio/factoryReset.sh  &>> /tmp/nohup.log &",
            100).ConfigureAwait(false);
    }

    [ActorHandler]
    public async Task HandleAsync(RestartControllerSoftwareCommand i)
    {
        await _executorFactory()
            .ExecuteAsync("nohup /usr/bin/norravio/restart-software.sh &>> /tmp/nohup.log &", 100)
            .ConfigureAwait(false);
    }

    [ActorHandler]
    private Task HandleAsync(GenerateHttpsCertificate request)
    {
        _certificatesService.Generate(request, CancellationToken.None);
        return Task.CompletedTask;
    }

    [ActorHandler]
    private Task HandleAsync(UploadHttpsCertificate request)
    {
        _certificatesService.Upload(request, CancellationToken.None);
        return Task.CompletedTask;
    }

    [ActorHandler]
    private Task<CertificateConfiguration> HandleAsync(GetHttpsCertificateConfiguration request)
    {
        return Task.FromResult(_certificatesService.GetConfiguration(request, CancellationToken.None));
    }

    public override void OnDispose()
    {
        _disposable.Dispose();
    }

    protected override void OnException(object? message, Exception exception)
    {
        // The message text is cut with SubstringToMax(40) to keep each log entry short; a null
        // message is logged as null.
        _logger.LogError(exception, "Error handling '{Message}' in maintenance", message?.ToString()?.SubstringToMax(40));
    }
}
