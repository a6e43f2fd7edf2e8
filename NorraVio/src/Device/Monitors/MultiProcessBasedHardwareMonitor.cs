/*
 * Polls CPU load, root disk usage, RAM usage and CPU temperature once a second by running shell
 * commands. It merges the latest readings into a statistics message and publishes each message to
 * the device state and to a statistics stream registered at construction. StartAsync builds the
 * whole pipeline and keeps its subscription in a CompositeDisposable, which StopAsync and Dispose
 * tear down. Each Init method returns a cold observable whose timer starts only on subscription,
 * so commands run only while the pipeline is subscribed. A source passes a reading on only if it
 * parses to a non-zero value that differs from its previous one.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using RenneTra.Server;
using NorraVio.Controller.Collections;
using NorraVio.Controller.Collections.Dto.ControllerDevice;
using NorraVio.Infrastructure.Messages;
using NorraVio.Settings;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using NorraVio.Infrastructure.Tools;

namespace NorraVio.Device.Monitors
{
    public class MultiProcessBasedHardwareMonitor : IHardwareMonitor, IDisposable
    {
        private readonly ILogger<MultiProcessBasedHardwareMonitor> _logger;
        private readonly IDeviceState _deviceState;
        private readonly IStream _stream;
        private const string StreamName = "device_statistics";
        private readonly Func<IBashExecute> _executorFactory;
        private CompositeDisposable? _disposables;

        public MultiProcessBasedHardwareMonitor(ILogger<MultiProcessBasedHardwareMonitor> logger,
            IDeviceState deviceState,
            IStreamCollector collector,
            Func<IBashExecute> executorFactory,
            MqttStatisticsStreamSettings settings)
        {
            _logger = logger;
            _deviceState = deviceState;
            _executorFactory = executorFactory;
            _logger.LogInformation("Creating Stream {StreamName}", StreamName);

            // Registering in the constructor means the stream exists before StartAsync runs. Its
            // capacity, warning threshold and full mode come from the settings.
            _stream = collector.RegisterStream(StreamName, settings.NumberOfItemsInStream,
                settings.NumberOfItemsWarning, settings.FullMode);
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            // Disposing any earlier subscription first means a repeated StartAsync does not leave
            // a second polling pipeline running.
            _disposables?.Dispose();

            // CombineLatest emits nothing until all four sources have produced a value. After that
            // it emits on each change, pairing the new value with the latest of the others. Errors
            // are logged and Retry resubscribes all four sources. Select plus Concat publishes the
            // messages one at a time, in order.
            _disposables = new CompositeDisposable
            {
                Observable.CombineLatest(InitCpuUsage(), InitHddUsage(), InitRamUsage(), InitCpuTemperature(),
                        (cpu, hdd, ram, cpuTemperature) => new SystemStatisticsMessage
                        {
                            Created = DateTimeOffset.Now,
                            CpuUtilisation = cpu,
                            EventId = Guid.NewGuid(),
                            HddUtilisation = hdd,
                            RamUtilisation = ram,
                            CpuTemperature = cpuTemperature
                        })
                    .Do(_ => { }, ex => _logger.LogError(ex, "Hardware polling failed"))
                    .Retry()
                    .Select(item => Observable.FromAsync(async () =>
                    {
                        // The device state is written before the stream item is added. If either
                        // call throws, the Catch logs it and yields false, so the outer sequence
                        // is not ended by a publishing failure.
                        await _deviceState.WriteAsync(new UtilisationChangedDto
                        {
                            CpuTemperature = item.CpuTemperature,
                            CpuUtilisation = item.CpuUtilisation,
                            HddUtilisation = item.HddUtilisation,
                            RamUtilisation = item.RamUtilisation
                        }).ConfigureAwait(false);

                        // The token is the one passed to StartAsync, captured for every later
                        // item.
                        await _stream.AddItemAsync(RenneTra.Shared.Data.StreamItem.Create(item), cancellationToken)
                            .ConfigureAwait(false);

                        _logger.LogTrace("Usage Changed. Cpu: {CpuUsage}%, Ram: {RamUsage}%, Hdd: {HddUsage}%",
                            item.CpuUtilisation, item.RamUtilisation, item.HddUtilisation);

                        return true;
                    }).Catch<bool, Exception>(ex =>
                    {
                        _logger.LogError(ex, "Failed to publish hardware statistics");
                        return Observable.Return(false);
                    }))
                    .Concat()
                    .Subscribe()
            };

            return Task.CompletedTask;
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            _disposables?.Dispose();
            return Task.CompletedTask;
        }

        private IObservable<decimal> InitCpuUsage()
        {
            _logger.LogInformation("Cpu Usage-Monitoring started");


            // ps prints each process's CPU percentage, tail drops the header and awk sums them.
            // The sum is divided by ProcessorCount, so a total of 250 on 4 cores gives 62.5, which
            // Math.Round takes to 62 (round to even). Concat runs the commands one after another,
            // and ticks that arrive while one runs are queued. Commas become dots so the invariant
            // parse accepts comma-decimal output. A failed parse maps to 0 and is dropped, as is a
            // genuine 0.
            return Observable.Interval(TimeSpan.FromSeconds(1))
                .Finally(() =>
                {
                    _logger.LogInformation("CPU Usage-Monitoring stopped");
                })
                .Select(_ => Observable.FromAsync(() =>
                {
                    var executor = _executorFactory();
                    return executor.ExecuteAsync("ps ax -o pcpu | tail -n+2| awk '{s+=$1} END {print s}'");
                }))
                .Concat()
                .Where(item => item != string.Empty)
                .Select(item => item.Replace(",", "."))
                .Select(item => decimal.TryParse(item, NumberStyles.Number, CultureInfo.InvariantCulture, out var output)
                    ? Math.Round(output / Environment.ProcessorCount, 0)
                    : 0)
                .Where(item => item != 0)
                .DistinctUntilChanged();
        }

        private IObservable<decimal> InitHddUsage()
        {
            _logger.LogInformation("Hdd Usage-Monitoring started");


            // df prints the row whose last field is "/" and awk prints its fifth field, such as
            // "42%", which becomes 42. This parse uses the current culture, not the invariant one.
            return Observable.Interval(TimeSpan.FromSeconds(1))
                .Finally(() =>
                {
                    _logger.LogInformation("Hdd Usage-Monitoring stopped");
                })
                .Select(_ => Observable.FromAsync(() =>
                {
                    var executor = _executorFactory();
                    return executor.ExecuteAsync("df -h | awk '$NF==\"/\"{printf \"%s\\n\",$5}'");
                }))
                .Concat()
                .Where(item => item != string.Empty)
                .Select(item => item.Replace("%", ""))
                .Select(item => decimal.TryParse(item, out var output) ? Math.Round(output, 0) : 0)
                .Where(item => item != 0)
                .DistinctUntilChanged();
        }

        private IObservable<decimal> InitRamUsage()
        {
            _logger.LogInformation("Ram Usage-Monitoring started");


            // awk prints used times 100 over total from the second line of free, such as "37.52%".
            // The first five characters are kept and the percent sign removed, giving 37.52, which
            // rounds to 38. An exception here ends this source, and the Retry in StartAsync
            // resubscribes.
            return Observable.Interval(TimeSpan.FromSeconds(1))
                .Finally(() =>
                {
                    _logger.LogInformation("Ram Usage-Monitoring stopped");
                })
                .Select(_ => Observable.FromAsync(() =>
                {
                    var executor = _executorFactory();
                    return executor.ExecuteAsync("free -m | awk 'NR==2{printf \"%.2f%%\\n\", $3*100/$2 }'");
                }))
                .Concat()
                .Where(item => item != string.Empty)
                .Select(item => item.Substring(0, 5).Trim().Replace("%", ""))
                .Select(item => decimal.TryParse(item, NumberStyles.Number, CultureInfo.InvariantCulture, out var output) ? Math.Round(output, 0) : 0)
                .Where(item => item != 0)
                .DistinctUntilChanged();
        }

        private IObservable<decimal> InitCpuTemperature()
        {
            _logger.LogInformation("Cpu Temperature-Monitoring started");
            // Temperature is read only when this coretemp directory exists.
            if (Directory.Exists("/sys/devices/platform/coretemp.0"))
                return Observable.Interval(TimeSpan.FromSeconds(1))
                    .Finally(() =>
                    {
                        _logger.LogInformation("CPU Temperature-Monitoring stopped");
                    })
                    .Select(_ => Observable.FromAsync(async () =>
                    {
                        var executor = _executorFactory();
                        // temp1_input holds millidegrees, and the shell's integer division gives
                        // whole degrees, so 45000 becomes 45. The Substring below needs at least
                        // three characters.
                        var stdout = await executor.ExecuteAsync("echo $(($(cat /sys/devices/platform/coretemp.0/hwmon/hwmon*/temp1_input) / 1000))").ConfigureAwait(false);
                        return stdout;

                    }))
                    .Concat()
                    .Where(item => item != string.Empty)
                    .Select(item => item.Substring(0, 3).Trim())
                    .Select(item => decimal.TryParse(item, out var output) ? output : 0)
                    .Where(item => item != 0)
                    .DistinctUntilChanged();
            
            // Without coretemp, a constant 0 is emitted. DistinctUntilChanged lets only the first
            // 0 through, which is enough for CombineLatest to start, and the temperature stays 0.
            return Observable.Interval(TimeSpan.FromSeconds(1))                .Select(_ => (decimal)0)                .DistinctUntilChanged();
        }

        public void Dispose()
        {
            // Stops the polling pipeline. The stream registered in the constructor is not touched.
            _disposables?.Dispose();
        }
    }
}
