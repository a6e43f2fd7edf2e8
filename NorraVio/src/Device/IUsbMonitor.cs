/*
 * Contract for a USB monitor with async start and stop. It publishes UsbDetectionData to
 * subscribers as an observable and is disposable.
 */
using NorraVio.Core;
using NorraVio.HardwareMonitor.Bash;
using NorraVio.Settings;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace NorraVio.Device;

public interface IUsbMonitor : IDisposable, IObservable<UsbDetectionData>
{
    Task StartAsync(CancellationToken cancellationToken);
    Task StopAsync(CancellationToken cancellationToken);
}
