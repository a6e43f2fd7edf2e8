/*
 * Runs one long-lived shell loop that prints iostat JSON and a memory line every ten seconds, each
 * followed by a marker line, and turns each round into a utilisation reading. Output lines collect
 * in a shared buffer. The iostat marker parses the buffer as JSON into _lastIoStat, the memory
 * marker computes and publishes the figures, and both markers clear the buffer. A reading goes to
 * the device state and the statistics stream only when it differs from the last one published.
 * When the process exits while _shouldRestart is set, it is started again.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NorraVio.Device.Monitors.HelperClasses;
using NorraVio.Controller.Collections;
using NorraVio.Controller.Collections.Dto.ControllerDevice;
using NorraVio.Infrastructure.Messages;
using NorraVio.Settings;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Diagnostics;
using System.Collections.Generic;
using RenneTra.Server;

namespace NorraVio.Device.Monitors
{
    public class SingleProcessBasedHardwareMonitor : IHardwareMonitor
    {
        private readonly ILogger<SingleProcessBasedHardwareMonitor> _logger;
        private readonly IDeviceState _deviceState;
        private readonly IStream _stream;

        private Process? _process;
        private bool _shouldRestart;
        private const string StreamName = "device_statistics";
        /// <summary>
        /// Holds the lines since the last marker, joined with no separator.
        /// </summary>
        private string _buffer = string.Empty;
        private UtilisationChangedDto? _lastUtilisation;
        private HardwareMonitorData? _lastIoStat;
        private IEqualityComparer<UtilisationChangedDto> _comparer = new UtilisationEquality();

        public SingleProcessBasedHardwareMonitor(ILogger<SingleProcessBasedHardwareMonitor> logger,
            IDeviceState deviceState,
            IStreamCollector collector,
            MqttStatisticsStreamSettings settings)
        {
            _logger = logger;
            _deviceState = deviceState;
            _logger.LogInformation("Creating Stream {StreamName}", StreamName);

            _stream = collector.RegisterStream(StreamName, settings.NumberOfItemsInStream,
                settings.NumberOfItemsWarning, settings.FullMode);
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            // The flag is set before starting so that an early exit triggers a restart.
            _shouldRestart = true;
            StartHardwareMonitoring();
            return Task.CompletedTask;
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            // The flag is cleared before Kill so the Exited handler does not start the loop again.
            _shouldRestart = false;
            _process?.Kill();
            return Task.CompletedTask;
        }

        private void StartHardwareMonitoring()
        {
            // iostat reports extended statistics for disk sda. free -m | tail -n 2 | head -n 1
            // keeps the second-to-last line of free's output, the Mem row when free prints Mem and
            // Swap rows.
            _process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "/bin/sh",
                    Arguments = "-c \"while true; do iostat sda -x -o JSON; echo '<<<cutiostat>>>'; free -m | tail -n 2 | head -n 1; echo '<<<cutmem>>>'; sleep 10; done\"",
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    CreateNoWindow = true,
                },
                EnableRaisingEvents = true
            };
            // These handlers are async lambdas on events, so each handler method catches its own
            // exceptions.
            _process.OutputDataReceived += async (_, e) => await ProcessOnOutputDataReceivedAsync(e).ConfigureAwait(false);
            _process.ErrorDataReceived += async (_, e) => await ProcessOnErrorDataReceivedAsync(e).ConfigureAwait(false);
            _process.Exited += async (_, _) => await ProcessOnExitedAsync().ConfigureAwait(false);
            // If Start returns false, output reading is never begun.
            if (!_process.Start())
                return;
            
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
        }

        private Task ProcessOnExitedAsync()
        {
            try
            {
                if (_shouldRestart)
                    StartHardwareMonitoring();
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Unhandled Error in ProcessOnExitedAsync");
                return Task.CompletedTask;
            }

            return Task.CompletedTask;
        }

        private Task ProcessOnErrorDataReceivedAsync(DataReceivedEventArgs e)
        {
            try
            {
                _logger.LogError("HardwareMonitor Error -> {Data}", e.Data);
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Unhandled Error in ProcessOnErrorDataReceivedAsync");
                return Task.CompletedTask;
            }
            return Task.CompletedTask;
        }

        private async Task ProcessOnOutputDataReceivedAsync(DataReceivedEventArgs e)
        {
            try
            {
                // Blank lines are skipped, including the null Data that arrives when the stream
                // closes.
                if (string.IsNullOrWhiteSpace(e.Data))
                    return;
                
                
                switch (e.Data)
                {
                    case "<<<cutiostat>>>":
                        // Every '/' becomes '_' and "avg-cpu" becomes "avgcpu", so keys such as
                        // r/s and avg-cpu reach HardwareMonitorData as r_s and avgcpu.
                        _lastIoStat = JsonConvert.DeserializeObject<HardwareMonitorData>(_buffer.Replace('/', '_').Replace("avg-cpu", "avgcpu"));
                        _buffer = string.Empty;
                        break;
                    case "<<<cutmem>>>":
                        await WriteDataAsync().ConfigureAwait(false);
                        _buffer = string.Empty;
                        break;
                    default:
                        _buffer += e.Data;
                        break;
                }
            }
            catch (Exception ex)
            {
                
                // A failure discards the partial buffer so the next round starts clean.
                _logger.LogError(ex,
                    "Error in Processing Output. Output : {Output}, buffer: {Buffer}", e.Data, _buffer);
                _buffer = string.Empty;
            }
        }

        private async Task WriteDataAsync()
        {
            // No reading is published until an iostat block has been parsed.
            if(_lastIoStat == null)
                return;

            // A row such as "Mem: 7821 2345 ..." splits into ["Mem:", "7821", "2345", ...]. Item 1
            // is the total and item 2 the used amount, giving 2345*100/7821 ≈ 29.98.
            var memFree = _buffer.Split(' ').Where(item => !string.IsNullOrEmpty(item)).ToList();
            if(memFree.Count < 3)
                return;
            var maxMem = decimal.Parse(memFree.Skip(1).FirstOrDefault() ?? "0");
            var memUsage = decimal.Parse(memFree.Skip(2).FirstOrDefault() ?? "0");
            decimal freePercentage = 0;
            if (maxMem != 0)
            {
                freePercentage = (memUsage * 100) / maxMem;
            }

            // Only the first host, the first statistics entry and the first disk are read.
            var avgCpu = _lastIoStat.Sysstat.Hosts.First().Statistics.First().Avgcpu;
            var disk = _lastIoStat.Sysstat.Hosts.First().Statistics.First().Disk.First();
            var utilisation = new UtilisationChangedDto
                {
                    CpuTemperature = 0,
                    CpuUtilisation = Convert.ToDecimal(100 - avgCpu.Idle),
                    HddUtilisation = Convert.ToDecimal(disk.util), 
                    RamUtilisation = freePercentage,
                };
            // The first reading is always published, because the comparer returns false against a
            // null _lastUtilisation.
            if(!_comparer.Equals(utilisation, _lastUtilisation))
            {
                _lastUtilisation = utilisation;
                await _deviceState.WriteAsync(utilisation).ConfigureAwait(false);

                var item = new SystemStatisticsMessage
                {
                    Created = DateTimeOffset.Now,
                    EventId = Guid.NewGuid(),
                    CpuUtilisation = utilisation.CpuUtilisation,
                    HddUtilisation = utilisation.HddUtilisation,
                    RamUtilisation = utilisation.RamUtilisation,
                    CpuTemperature = utilisation.CpuTemperature
                };

                await _stream.AddItemAsync(RenneTra.Shared.Data.StreamItem.Create(item)).ConfigureAwait(false);
            }
        }
    }
}
