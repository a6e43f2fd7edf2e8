/*
 * Publishes this host's name, IP addresses and daemon version to the controller actor as a hosted
 * service. It publishes once on start, then every 30 seconds in a background loop until the start
 * token is cancelled. Each publish compares the fresh IP list with the last one stored and
 * restarts discovery when they differ. On stop it sends a stopped message and waits five seconds
 * before returning.
 */
using NorraVio.Board.Messages;
using NorraVio.Controller.Collections;
using NorraVio.Core.Actors;
using NorraVio.Core.Extensions;
using NorraVio.Extensions;
using NorraVio.Hardware.Extensions;
using NorraVio.Server;
using NorraVio.Tools;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace NorraVio.Device
{
    public class DeviceInfoService : IHostedService
    {
        private readonly ControllerActor _controllerActor;
        private readonly IDiscovery _discovery;
        private readonly ILogger<DeviceInfoService> _logger;
        private readonly INameAddress _nameAddress;
        private readonly IVersionNumberRepository _versionNumberRepository;
        /// <summary>
        /// Last IP list seen, as strings. It is filled in the constructor, so the first publish
        /// restarts discovery only if the addresses changed after construction.
        /// </summary>
        private string[] _currentIps;

        public DeviceInfoService(
            ILogger<DeviceInfoService> logger,
            INameAddress nameAddress,
            IVersionNumberRepository versionNumberRepository,
            ControllerActor controllerActor,
            IDiscovery discovery,
            IServerManager serverManager)
        {
            // Wraps the injected logger so every entry carries Scope "device".
            _logger = new ScopedLogger<DeviceInfoService>(logger, new Dictionary<string, object> { { "Scope", "device" } });
            _nameAddress = nameAddress;
            _versionNumberRepository = versionNumberRepository;
            _controllerActor = controllerActor;
            _discovery = discovery;
            _currentIps = _nameAddress.AllIpAddresses.ToStringArray();

            serverManager.Seed();
        }

        public async Task StartAsync(CancellationToken cancellationToken)
        {
            await WriteDeviceInfoToStreamAsync().ConfigureAwait(false);

            // Start ip address, update loop in background
            LoopAsync(cancellationToken).DoNotWait(_logger, "Watch IP address in background");
        }

        /// <summary>
        /// Each pass waits before publishing, so the publish already made in StartAsync is not
        /// repeated at once. Cancelling during the delay makes Task.Delay throw, which ends the
        /// loop.
        /// </summary>
        private async Task LoopAsync(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                await Task.Delay(TimeSpan.FromSeconds(30), cancellationToken).ConfigureAwait(false);
                await WriteDeviceInfoToStreamAsync().ConfigureAwait(false);
            }
        }

        public async Task StopAsync(CancellationToken cancellationToken)
        {
            await WriteDeviceStopToStreamAsync().ConfigureAwait(false);
        }

        public async Task WriteDeviceInfoToStreamAsync()
        {
            try
            {
                var ips = _nameAddress.AllIpAddresses.ToStringArray();
                var deviceInfo = new DeviceInfoChanged
                {
                    Hostname = _nameAddress.Name,
                    IpAddresses = ips,
                    MidevioDaemonVersion = _versionNumberRepository.GetVersionNumber().ToSystemVersion()
                };

                _logger.LogTrace("Adding device information to stream. DeviceInfoChanged : {@DeviceInfo}", deviceInfo);
                await _controllerActor.TellAsync(deviceInfo).ConfigureAwait(false);

                // SequenceEqual checks order too, so the same addresses in a new order, such as
                // [a, b] then [b, a], count as a change and restart discovery.
                if(!_currentIps.SequenceEqual(ips))
                {
                    _currentIps = ips;
                    // Send discovery message again
                    await _discovery.RestartAsync().ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Device info service failed");
                // A failure is logged, then the call waits 30 seconds before returning. Inside the
                // loop this adds to the regular 30-second delay, so the next attempt comes about
                // 60 seconds later.
                await Task.Delay(30_000).ConfigureAwait(false);
            }
        }

        private async Task WriteDeviceStopToStreamAsync()
        {
            var deviceInfo = new ControllerStoppedMessage();
            await _controllerActor.TellAsync(deviceInfo).ConfigureAwait(false);
            await Task.Delay(5000).ConfigureAwait(false); // This is to allow the other devices to pickup the status.
        }
    }
}
