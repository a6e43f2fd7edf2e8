/*
 * Implements IHardwareMonitor with start and stop methods that do nothing and complete at once.
 */
using NorraVio.Infrastructure.Mqtt;

namespace NorraVio.Device.Monitors;

public class DummyHardwareMonitor : IHardwareMonitor
{
    public Task StartAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }
}
