/*
 * Publishes this controller as an SSDP root device on each address from the name/address source,
 * and keeps the announced custom properties in step with controller state. Starting hands this
 * instance to the controller actor as an observer and asks it for the current state. The actor's
 * messages then arrive through SendToClientAsync. When the server list or tester type in them
 * changes, an update method is started without awaiting; it takes each root device out of the
 * publisher, replaces one property and adds the device back. One semaphore makes start, stop,
 * restart and both updates run one at a time over RootDevices and the publisher.
 */
using NorraVio.Core.Actors;
using NorraVio.Core.Extensions;
using NorraVio.Core.Guids;
using NorraVio.Core.Observers;
using NorraVio.Core.Serialization;
using NorraVio.Device;
using NorraVio.Device.Messages;
using NorraVio.Device.Messages.Messages;
using NorraVio.Device.Messages.Requests;
using NorraVio.Hardware.Extensions;
using NorraVio.Server.Messages;
using NorraVio.Tools;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using Rssdp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace NorraVio.Controller.Collections
{
    [PublicAPI]
    public class Discovery : IDiscovery, IDisposable, IDeviceObserver
    {
        private const string ConnectedServersName = "ConnectedServers";
        private const string ControllerName = "ControllerName";
        private const string TesterType = "PatTesterType";
        private const string DeviceTypeNamespace = "valrolin";
        private const string Manufacturer = "ValroLin GmbH";
        private const string ControllerVersion = "ControllerVersion";
        private const string StartGuid = "StartGuid";
        /// <summary>
        /// Single permit, and SemaphoreSlim is not reentrant: code that already holds it must call
        /// the Internal methods and not the public ones, or it would wait on itself forever.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new(1, 1);

        private readonly ILogger<Discovery> _logger;
        private readonly INameAddress _nameAddress;
        private readonly StartId _startId;
        private readonly IVersionNumberRepository _versionNumberRepository;
        private SsdpDevicePublisher? _publisher;
        private readonly ControllerActor _controllerActor;
        /// <summary>
        /// Null until the first CompleteControllerDto arrives, so the first tester type seen always
        /// differs and triggers an update.
        /// </summary>
        private TesterTypeDto? _lastTesterType;
        /// <summary>
        /// Server list last announced; CreateRootDevice reads it, so devices built by a restart
        /// carry the last known list.
        /// </summary>
        private ServerDto[] _lastServers = Array.Empty<ServerDto>();

        /// <summary>
        /// One entry per published address while discovery runs, cleared by StopInternal;
        /// SsdpController reads it to answer description requests.
        /// </summary>
        public IList<SsdpRootDevice> RootDevices { get; } = new List<SsdpRootDevice>();

        public Discovery(ILogger<Discovery> logger,
                         INameAddress nameAddress,
                         StartId startId,
                         IVersionNumberRepository versionNumberRepository,
                         ControllerActor controllerActor)
        {
            _logger = new ScopedLogger<Discovery>(logger, new Dictionary<string, object> {{"Scope", "Discovery"}});
            _nameAddress = nameAddress;
            _startId = startId;
            _versionNumberRepository = versionNumberRepository;
            _controllerActor = controllerActor;
            StartId = startId.Id;
        }

        public bool IsDiscoveryStarted { get; private set; }

        public async Task StartAsync()
        {
            await _semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                await StartInternal().ConfigureAwait(false);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        private async Task StartInternal()
        {
            // Repeated starts do nothing until StopInternal resets the flag.
            if (IsDiscoveryStarted)
                return;
            
            // Passes this instance to the actor under the name Discovery; StopInternal sends the
            // matching disconnect message under the same name.
            await _controllerActor.TellAsync(new TechnicalObserverConnected("Discovery", this)).ConfigureAwait(false);
            // The state reply lets the tester type property be filled when each device is created;
            // a null reply leaves the value CreateRootDevice set.
            var controllerState = await _controllerActor.AskAsync<GetDeviceState, CompleteControllerDto>(new GetDeviceState()).ConfigureAwait(false);

            _logger.LogInformation("Starting discovery ...");

            // Set before the publishing block, so the flag stays true even when that block throws;
            // only StopInternal clears it.
            IsDiscoveryStarted = true;

            try
            {
                _publisher = new SsdpDevicePublisher
                             {
                                 NotificationBroadcastInterval = TimeSpan.FromMinutes(1)
                             };

                // One root device per local address, each with a location and presentation URL on
                // that address.
                foreach (var i in _nameAddress.AllIpAddresses)
                {
                    var rootDevice = CreateRootDevice(i, _nameAddress.Name);
                    if (controllerState is not null) 
                        UpdateCustomProperty(rootDevice.CustomProperties, TesterType, controllerState.TesterType.ToString());
                    _publisher.AddDevice(rootDevice);

                    RootDevices.Add(rootDevice);
                    _logger.LogInformation("Presenting device under url: {PresentationUrl}",
                                           rootDevice.PresentationUrl);
                }
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so StartAsync completes normally; devices
                // added before the failure stay in RootDevices.
                _logger.LogError(e, "Error in publish device");
            }

            _logger.LogDebug("Started");
        }

        public void Stop()
        {
            _semaphore.Wait();
            try
            {
                StopInternal();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        private void StopInternal()
        {
            // Sent on every stop, even when discovery was never started, and not awaited.
            _controllerActor.TellAsync(new TechnicalObserverDisconnected("Discovery")).DoNotWait(_logger, "Stop observing controller from discovery");
            
            if (RootDevices.Any())
            {
                _logger.LogInformation("Stopping...");

                // Only a publisher not yet disposed is asked to remove devices and dispose; in
                // both cases RootDevices is cleared and the field nulled, so the next start builds
                // a new publisher.
                if (_publisher is {IsDisposed: false})
                {
                    foreach (var i in RootDevices)
                        _publisher?.RemoveDevice(i);

                    _publisher?.Dispose();
                }

                RootDevices.Clear();

                _publisher = null;

                _logger.LogDebug("Stopped");
            }

            // Reset even when nothing was published, so after any stop StartInternal runs again.
            IsDiscoveryStarted = false;
        }

        public async Task RestartAsync()
        {
            await _semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                // Both internal steps run under one acquisition of the semaphore, so no update can
                // run between the stop and the start.
                StopInternal();
                await StartInternal().ConfigureAwait(false);

                _logger.LogInformation("Restarted");
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public void Dispose()
        {
            Stop();
            _logger.LogDebug("Disposed");
        }

        public async Task UpdateServersInfoAsync(ServerDto[] connectedServers)
        {
            // Awaiting a 1 ms delay makes the method yield before taking the semaphore, so
            // SendToClientAsync, which does not await it, returns without waiting on the lock.
            await Task.Delay(1).ConfigureAwait(false);
            await _semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                foreach (var rootDevice in RootDevices)
                {
                    // The device is out of the publisher while its properties change and is added
                    // back below with the new values.
                    _publisher?.RemoveDevice(rootDevice);
                    UpdateCustomProperty(rootDevice.CustomProperties,
                                         ConnectedServersName,
                                         new Wrapper<ServerDto[]>(connectedServers).Serialize());
                    // The controller name is refreshed as well, so a change in the name source
                    // since creation is published with the servers.
                    UpdateCustomProperty(rootDevice.CustomProperties, ControllerName, _nameAddress.Name);

                    if(_logger.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Information))
                        _logger.LogInformation("Updating root device with new server connection. Server: {ServerUri}. Presentation-Url: {PresentationUrl}",
                                               connectedServers.Select(i => i.Hostname).JoinByComma(),
                                               rootDevice.PresentationUrl);
                    _publisher?.AddDevice(rootDevice);
                }
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task UpdateTesterTypeAsync(TesterTypeDto dto)
        {
            await Task.Delay(1).ConfigureAwait(false);
            await _semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                foreach (var rootDevice in RootDevices)
                {
                    _publisher?.RemoveDevice(rootDevice);
                    UpdateCustomProperty(rootDevice.CustomProperties, TesterType, dto.ToString());

                    _logger.LogInformation("Updating root device with new tester type {TesterType}", dto);

                    _publisher?.AddDevice(rootDevice);
                }
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public Guid StartId { get; }

        private SsdpRootDevice CreateRootDevice(IPAddress ipAddress, string name)
        {
            // Location is this address with the listener's scheme and port plus the path api/ssdp,
            // the route SsdpController serves.
            var uriBuilder = new UriBuilder
                             {
                                 Host = ipAddress.ToString(),
                                 Scheme = Program.Listener.Protocol,
                                 Port = Program.Listener.Port,
                                 Path = "api/ssdp"
                             };

            // Same scheme, host and port with no path; SsdpController matches request hosts
            // against this host.
            var presentationUri = new UriBuilder(uriBuilder.Scheme, uriBuilder.Host, uriBuilder.Port);

            // The UUID is derived from the machine's host name joined with the presentation URI,
            // so each address on one machine gets a different input.
            var device = new SsdpRootDevice
                         {
                             SerialNumber = name,
                             PresentationUrl = presentationUri.Uri,
                             CacheLifetime = TimeSpan.FromMinutes(1),
                             Location = uriBuilder.Uri,
                             DeviceTypeNamespace = DeviceTypeNamespace,
                             DeviceType = "PAT-Tester",
                             FriendlyName = $"{name} (PAT-Tester)",
                             Manufacturer = Manufacturer,
                             ModelName = "PAT-Tester",
                             Uuid = $"{DeterministicGuid.Create(DeterministicGuid.PatTesterNameSpace, $"{Dns.GetHostName()}-{presentationUri.Uri}")}",
                             ManufacturerUrl = new Uri("https://valrolin.com")
                         };

            // Each of the five property names is added here exactly once, which
            // UpdateCustomProperty needs: its Single lookup throws when a name is missing or
            // repeated.
            device.CustomProperties.Add(new SsdpDeviceProperty
                                        {
                                            Name = ConnectedServersName,
                                            Value = new Wrapper<ServerDto[]>(_lastServers).Serialize(),
                                            Namespace = DeviceTypeNamespace
                                        });
            device.CustomProperties.Add(new SsdpDeviceProperty
                                        {
                                            Name = ControllerName,
                                            Value = name,
                                            Namespace = DeviceTypeNamespace
                                        });
            device.CustomProperties.Add(new SsdpDeviceProperty
                                        {
                                            Name = StartGuid,
                                            Value = _startId.ToString(),
                                            Namespace = DeviceTypeNamespace
                                        });
            device.CustomProperties.Add(new SsdpDeviceProperty
                                        {
                                            Name = ControllerVersion,
                                            Value = _versionNumberRepository.GetVersionNumber().ToString(),
                                            Namespace = DeviceTypeNamespace
                                        });
            // Filled later by StartInternal or UpdateTesterTypeAsync; the entry exists here so
            // those updates find it.
            device.CustomProperties.Add(new SsdpDeviceProperty
                                        {
                                            Name = TesterType,
                                            Value = "",
                                            Namespace = DeviceTypeNamespace
                                        });
            return device;
        }

        private static void UpdateCustomProperty(SsdpDevicePropertiesCollection properties, string name, string value)
        {
            // Removing the old entry and adding a new one replaces the value; Single throws
            // InvalidOperationException when no entry or several entries carry the name.
            properties.Remove(properties.Single(item => item.Name == name));
            properties.Add(new SsdpDeviceProperty
                           {
                               Name = name,
                               Namespace = DeviceTypeNamespace,
                               Value = value
                           });
        }

        public bool LostConnection => false;

        public Task SendToClientAsync<T>(T message) where T : IDto
        {
            if (message is CompleteControllerDto controller)
            {
                // The comparer leaves utilisation out, so two lists with the same servers but
                // different utilisation compare equal and nothing is republished.
                if (!_lastServers.SequenceEqual(controller.Servers, ServerDto.ServerDtoComparerServerDtoEqualityComparerWithoutUtilization))
                {
                    // The round-tripped array is stored and is also what the update publishes; the
                    // update is started but not awaited.
                    _lastServers = controller.Servers.Serialize().Deserialize<ServerDto[]>();
                    UpdateServersInfoAsync(_lastServers).DoNotWait(_logger, "update ssdp device");
                }

                // A null field compared with a value is unequal, so the first controller message
                // always updates; later ones update only when the type changes.
                if (_lastTesterType != controller.TesterType)
                {
                    _lastTesterType = controller.TesterType;
                    UpdateTesterTypeAsync(_lastTesterType.Value).DoNotWait(_logger, "update ssdp tester type");
                }
                
                
            }

            // Completes at once while any updates run on; messages that are not
            // CompleteControllerDto are ignored.
            return Task.CompletedTask;
        }
    }
}
