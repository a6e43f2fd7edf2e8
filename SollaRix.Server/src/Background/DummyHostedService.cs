/*
 * Registers a callback on the host's application-stopping token at start and otherwise does
 * nothing; both start and stop complete at once.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;

namespace SollaRix.Server.Background;

public class DummyHostedService(IHostApplicationLifetime applicationLifetime) : IHostedService
{
    public Task StartAsync(CancellationToken cancellationToken)
    {
        var stopping = applicationLifetime.ApplicationStopping;
        stopping.Register(() =>
        {
            
        });

        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }
}
