/*
 * Keeps a persistent SignalR link from this server to a coupled PAT-Tester at the "/controller"
 * hub. It also runs short-lived connections that pair with the tester and read its TLS certificate
 * thumbprint. StartAsync stores the settings and listener, then starts a timer that calls
 * TryReconnectAsync every 15 s. That method builds the hub connection, registers with the coupling
 * key and starts a keep-alive stream. Incoming "HandleMessageAsync" pushes are deserialized and
 * passed to the listener, and their counts are acknowledged in batches. The Closed handler turns a
 * close reason, set beforehand in _pendingCloseReason, into a typed event. Requests go out through
 * "Tell", "Ask" and "SubscribeToStream".
 */
using SollaRix.Server.Domain.Controller.AdditionalControllerEvents;
using SollaRix.Server.Domain.Controller.Discovery;
using SollaRix.Server.Domain.Controller.Runtime;
using SollaRix.Server.Domain.Controller.Runtime.Connection;
using SollaRix.Server.Domain.Controller.Runtime.States.Controller;
using SollaRix.Server.Domain.Controller.Settings;
using SollaRix.Server.Domain.Controller.Versions;
using SollaRix.Server.PatTester.Controller.Extensions;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.Utils.Server.Actors.Scheduling;
using SollaRix.Server.Utils.Server.StreamControl;
using NorraVio.Device.Messages.Other;
using NorraVio.Device.Messages.Scripts.Commands;
using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;
using System.Net.Http;
using System.Net.Security;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Text.Json.Serialization;
using DevicePairing = NorraVio.Core.Message.DevicePairing;
using ChannelReader = System.Threading.Channels.ChannelReader<NorraVio.Device.Messages.Scripts.Commands.StreamDataResultItem>;

namespace SollaRix.Server.PatTester.Controller.Connections;

public partial class SignalRControllerConnection : IControllerConnection, IAsyncDisposable
	{
		/// <summary>
		/// Incoming payloads are read with camel-case property names, so a JSON "startId" binds to
		/// a StartId property.
		/// </summary>
		private static JsonSerializerOptions JsonOptions { get; } =
			new JsonSerializerOptions()
				{
					PropertyNamingPolicy = JsonNamingPolicy.CamelCase
				};

		/// <summary>
		/// Live stream subscriptions created by StreamDataAsync; each removes itself through the
		/// callback passed at creation.
		/// </summary>
		public List<ControllerStreamDataSubscription> Subscriptions
		{
			get
			{
				return _subscriptions;
			}
		}
		private readonly List<ControllerStreamDataSubscription> _subscriptions = new();

		/// <summary>
		/// False when no connection exists yet, or while it is connecting, reconnecting or
		/// disconnected.
		/// </summary>
		public bool IsConnected => _connection?.State == HubConnectionState.Connected;

		/// <summary>
		/// Count of the last handled push message; -1 means nothing has been received since
		/// construction or since the last close.
		/// </summary>
		private long _lastMessageCount = -1;
		/// <summary>
		/// Counts of processed messages; the acknowledger built in the constructor reads them.
		/// </summary>
		private Subject<long> _processedMessages = new();

		public SignalRControllerConnection(ILogger<SignalRControllerConnection> logger,
		                                   IControllerDiscovery controllerDiscovery,
		                                   IControllerVersionNumbers controllerRepositoryVersion,
		                                   ControllerConnectionSettings setting,
		                                   Func<ILogger<ControllerStreamDataSubscription>> loggerFactoryForSubscription,
		                                   Func<ControllerScriptDataStreamScheduler> basicSchedulerFactory)
		{
			_logger = logger;
			_controllerDiscovery = controllerDiscovery;
			_controllerRepositoryVersion = controllerRepositoryVersion;
			_setting = setting;
			_loggerFactoryForSubscription = loggerFactoryForSubscription;
			_basicSchedulerFactory = basicSchedulerFactory;
			// Acks are batched: a batch closes after 1 s or 500 counts, whichever comes first.
			// Empty one-second windows are dropped, and only the highest count goes out. Example:
			// counts 10 to 14 handled within one second produce a single "Ack" with 14.
			_acknowledger = _processedMessages.Buffer(TimeSpan.FromSeconds(1),
			                                         500)
			                                 .Where(i => i.Count > 0)
			                                 .SelectTryAsync(async i =>
			                                               {
				                                               // The acknowledger runs for the object's whole
				                                               // lifetime, so this reads whichever connection is
				                                               // current when the batch closes.
				                                               await _connection.SendAsync("Ack",
				                                                                          i.Last())
				                                                                .ConfigureAwait(false);
			                                               })
			                                 .SubscribeResult(_logger,
			                                                 "Acknowledge signal r package failed");
		}

		/// <summary>
		/// Starts a throw-away connection and calls "Ack" with 0 to make a full round trip, then
		/// shuts the connection down. Exceptions from start or invoke propagate unwrapped. The
		/// thumbprint stays null when the certificate validates without errors or when the protocol
		/// is not TLS, since the callback is not reached then.
		/// </summary>
		public async Task<string?> GetCertificateThumbprintAsync(string ip,
		                                                        string serverHostName)
		{
			string? thumbprint = null;

			var connection = CreateUnsecureHubConnection(ip,
			                                            _setting.WebSocketsSecured,
			                                            t => thumbprint = t);

			try
			{
				await connection.StartAsync()
				                .ConfigureAwait(false);
				await connection.InvokeAsync("Ack",
				                             0)
				                .ConfigureAwait(false);
			}
			finally
			{
				// StopAsync runs only when the connection got past Disconnected; DisposeAsync
				// always runs, even after a failed start.
				if (connection.State != HubConnectionState.Disconnected)
				{
					await connection.StopAsync()
					                .ConfigureAwait(false);
				}

				await connection.DisposeAsync()
				                .ConfigureAwait(false);
			}


			return thumbprint;
		}

		/// <summary>
		/// Pairs with the tester through the hub's "Couple" method. The result holds the pairing
		/// key and, when the certificate did not validate normally, the thumbprint seen during the
		/// handshake. It needs no coupling settings and doesn't touch the persistent connection.
		/// </summary>
		public async Task<Coupling> CoupleAsync(string ip,
		                                       string serverHostName)
		{
			string? thumbprint = null;

			var connection = CreateUnsecureHubConnection(ip,
			                                            _setting.WebSocketsSecured,
			                                            t => thumbprint = t);

			try
			{
				await connection.StartAsync()
				                .ConfigureAwait(false);

				var response = await connection.InvokeAsync<ApiResult<DevicePairing>>("Couple",
				                                                                      serverHostName)
				                               .ConfigureAwait(false);

				// An error reply becomes an exception whose text joins the server's messages with
				// ", ". The catch below then wraps it as "Could not couple controller".
				if (response.HasErrors)
				{
					throw new Exception("Server returned an error: " + string.Join(", ",
					                                                               response.ErrorReason
					                                                                       .Messages
					                                                                       .Select(i => (
						                                                                       i.Message))));
				}

				return new Coupling(response.Value.Key,
				                    thumbprint);
			}
			catch (Exception e)
			{
				throw new Exception("Could not couple controller",
				                    e);
			}
			finally
			{
				if (connection.State != HubConnectionState.Disconnected)
				{
					await connection.StopAsync()
					                .ConfigureAwait(false);
				}

				await connection.DisposeAsync()
				                .ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Needs the persistent connection to be Connected. It assumes the settings and their
		/// Coupling are present, and a NullReferenceException inside the try becomes a failed
		/// result. Any exception from the invoke is returned as a failed Result instead of being
		/// thrown.
		/// </summary>
		public async Task<Result<bool>> DecoupleAsync()
		{
			if (_connection?.State != HubConnectionState.Connected)
			{
				return Result.Fail<bool>("PAT-Tester is not connected");
			}


			try
			{
				var response = await _connection.InvokeAsync<ApiResult>("Decouple",
				                                                       _controllerSettings!.Coupling!.Key)
				                                .ConfigureAwait(false);

				return response.ToServerResult();
			}
			catch (Exception e)
			{
				return Result.Fail<bool>(e,
				                         "Decoupling of PAT-Tester");
			}
		}

		/// <summary>
		/// Unlike the two-argument overload, this one only completes the connection start and sends
		/// no hub call. Failures are wrapped in "Could not get controller certificate thumbprint".
		/// </summary>
		public async Task<string?> GetCertificateThumbprintAsync(string ip)
		{
			string? thumbprint = null;

			var connection = CreateUnsecureHubConnection(ip,
			                                            _setting.WebSocketsSecured,
			                                            t => thumbprint = t);

			try
			{
				await connection.StartAsync()
				                .ConfigureAwait(false);

				return thumbprint;
			}
			catch (Exception e)
			{
				throw new Exception("Could not get controller certificate thumbprint",
				                    e);
			}
			finally
			{
				if (connection.State != HubConnectionState.Disconnected)
				{
					await connection.StopAsync()
					                .ConfigureAwait(false);
				}

				await connection.DisposeAsync()
				                .ConfigureAwait(false);
			}
		}

		/// <summary>
		/// The handler built here returns true for any non-null certificate, even one with policy
		/// errors. Before doing so it hands that certificate's thumbprint to gotThumbprint. A
		/// certificate without errors is accepted without reporting a thumbprint.
		/// </summary>
		private static HubConnection CreateUnsecureHubConnection(string networkAddress,
		                                                        ControllerConnectionProtocolAndPort setting,
		                                                        Action<string> gotThumbprint)
		{
			Func<HttpMessageHandler, HttpMessageHandler> handlerFactory = i => new HttpClientHandler
			                                                              {
				                                                              ServerCertificateCustomValidationCallback =
					                                                              (_,
					                                                               cert,
					                                                               _,
					                                                               sslPolicyErrors) =>
					                                                              {
						                                                              if (sslPolicyErrors ==
						                                                                  SslPolicyErrors.None)
						                                                              {
							                                                              return true;
						                                                              }

						                                                              if (cert != null)
						                                                              {
							                                                              var test = cert!;
							                                                              gotThumbprint(test.Thumbprint);

							                                                              return true;
						                                                              }

						                                                              return false;
					                                                              }
			                                                              };

			return CreateHubConnection(networkAddress,
			                           setting,
			                           handlerFactory);
		}

		/// <summary>
		/// A new handler is created each time the factory is called, and every one checks
		/// certificates against the stored coupling thumbprint in
		/// OnServerCertificateCustomValidation.
		/// </summary>
		private Func<HttpMessageHandler, HttpMessageHandler> ValidatingHttpClientHandler => _ => new
			HttpClientHandler
			{
				ServerCertificateCustomValidationCallback = OnServerCertificateCustomValidation
			};

		/// <summary>
		/// Used for the persistent connection, so certificate checks depend on the current
		/// _controllerSettings.
		/// </summary>
		private HubConnection CreateHubConnection(string networkAddress,
		                                          ControllerConnectionProtocolAndPort setting)
		{
			return CreateHubConnection(networkAddress,
			                           setting,
			                           ValidatingHttpClientHandler);
		}

		private static HubConnection CreateHubConnection(string networkAddress,
		                                                 ControllerConnectionProtocolAndPort setting,
		                                                 Func<HttpMessageHandler, HttpMessageHandler> handlerFactory)
		{
			var webSocketUrl = $"{setting.Protocol}://{networkAddress}:{setting.Port}"
			                   + "/controller";
			var hubConnection = new HubConnectionBuilder().WithUrl(webSocketUrl,
			                                                      options =>
			                                                      {
				                                                      options.HttpMessageHandlerFactory =
					                                                      handlerFactory;
			                                                      })
			                                              .ConfigureLogging(_ =>
			                                                                {
			                                                                })
			                                              .Build();

			// The handshake must finish within 5 s. The connection closes when the tester sends
			// nothing for 30 s, and the keep-alive stream supplies that traffic.
			hubConnection.HandshakeTimeout = TimeSpan.FromSeconds(5);
			hubConnection.ServerTimeout = TimeSpan.FromSeconds(30);

			return hubConnection;
		}

		/// <summary>
		/// Returns at once; connecting happens in the background. Settings and listener are stored
		/// first because the timer's first tick fires with zero delay and TryReconnectAsync reads
		/// both. Calling this again replaces _reconnector without disposing the earlier timer.
		/// </summary>
		public Task StartAsync(ControllerSettings controllerSettings,
		                       string serverHostName,
		                       Func<Result<ControllerEventArgs>, Task> listener)
		{
			_listener = listener;
			_controllerSettings = controllerSettings;

			try
			{
				// Timer ticks come every 15 s. Each runs TryReconnectAsync, which returns early
				// while a connection is up, so the timer only acts after a close or a failed
				// start.
				_reconnector = Observable.Timer(TimeSpan.FromSeconds(0),
				                                TimeSpan.FromSeconds(15))
				                         .SelectTryAsync(async _ =>
				                                       {
					                                       await TryReconnectAsync(serverHostName)
						                                       .ConfigureAwait(false);
				                                       })
				                         .SubscribeResult(_logger,
				                                         "Failed observable - SubscribeResult");

				_logger.LogInformation("Connection start requested");
			}
			catch (Exception e)
			{
				_logger.LogError(e,
				                 "Error starting connection");
			}


			return Task.CompletedTask;
		}

		/// <summary>
		/// Every event from message handling, closes and reconnects goes through here. Without a
		/// listener the event is dropped and logged as an error.
		/// </summary>
		private async Task SendUpstreamAsync(Result<ControllerEventArgs> result)
		{
			if (_listener == null)
			{
				_logger.LogError("No listener in signal r runtime connection");

				return;
			}

			await _listener(result)
				.ConfigureAwait(false);
		}

		/// <summary>
		/// Set before a connection is stopped so that the Closed handler can report why; null means
		/// an unplanned close.
		/// </summary>
		private enum PendingCloseReason
		{
			Decoupled,
			UntrustedCertificate,
			ConnectionFailed
		}

		private readonly Func<ControllerScriptDataStreamScheduler> _basicSchedulerFactory;
		private Func<Result<ControllerEventArgs>, Task> _listener;

		/// <summary>
		/// Builds the persistent connection to the first configured address only. The message and
		/// close handlers are registered before StartAsync, so no push is lost between start and
		/// registration.
		/// </summary>
		private HubConnection CreateConnection()
		{
			var ip = _controllerSettings!.NetworkAddresses[0];

			var connection = CreateHubConnection(ip,
			                                     _setting.WebSocketsSecured);

			// Each push carries a running count, a type name and a JSON payload.
			connection.On<long,
				string,
				JsonElement>("HandleMessageAsync",
				             async (messageCount,
				                    dataType,
				                    data) =>
				             {
					             // Gap check: if the last count was 7 and 9 arrives, count 8 is
					             // logged as missing. The new count is then stored whatever the
					             // outcome, so the next check compares against 9.
					             if (_lastMessageCount == -1)
					             {
						             _lastMessageCount = messageCount;
					             }
					             else if (_lastMessageCount != messageCount - 1)
					             {
						             _logger.LogError("Missing message with count {MessageCount}, got {NewMessageCount}",
						                              _lastMessageCount + 1,
						                              messageCount);
					             }

					             _lastMessageCount = messageCount;

					             try
					             {
						             // The target type comes from Dtos.Get for the dataType name.
						             // A null result is turned into an exception so that it takes
						             // the same failure path as a parse error.
						             var deserialized = JsonSerializer.Deserialize(data,
						                                                           Dtos.Get(dataType),
						                                                           JsonOptions);

						             if (deserialized == null)
						             {
							             throw new Exception($"Could not deserialize {dataType} from {data}");
						             }


						             await SendUpstreamAsync(Result.Ok(new ControllerEventArgs(deserialized)))
							             .ConfigureAwait(false);
					             }
					             catch (Exception e)
					             {
						             // A failed deserialization goes upstream as a failed Result
						             // instead of being thrown, so one bad message doesn't break
						             // the handler.
						             await SendUpstreamAsync(Result.Fail<ControllerEventArgs>(e,
						                                                                      $"Deserializing {dataType} message failed"))
							             .ConfigureAwait(false);
					             }

					             // The count is queued for acknowledgement even when
					             // deserialization failed, so the tester gets acks for every
					             // message it sent.
					             _processedMessages.OnNext(messageCount);
				             });

			connection.Closed += async exception =>
			               {
				               // The pending reason and exception are read and cleared at once, so
				               // a later unplanned close is not reported with an old reason.
				               var reason = _pendingCloseReason;
				               var captured = _pendingCloseException;
				               _pendingCloseReason = null;
				               _pendingCloseException = null;

				               // Mapping: Decoupled becomes ConnectionDeniedDueToDecoupledEvent.
				               // UntrustedCertificate becomes an untrusted-certificate event
				               // carrying the stored HttpRequestException, or a new one.
				               // ConnectionFailed prefers the stored exception over the close
				               // exception. No reason gives DisconnectedEvent.
				               object message = reason switch
				                                {
					                                PendingCloseReason.Decoupled => new
						                                ConnectionDeniedDueToDecoupledEvent(),
					                                PendingCloseReason.UntrustedCertificate => new
						                                ControllerHasUntrustedCertificateEventArgs((captured as
							                                                                            HttpRequestException) ??
						                                                                           new
							                                                                           HttpRequestException("Untrusted certificate")),
					                                PendingCloseReason.ConnectionFailed =>
						                                new ConnectionFailedEvent(captured ??
						                                                          exception ??
						                                                          new Exception("Connection failed")),
					                                null => new DisconnectedEvent(exception ??
					                                                              new
						                                                              Exception("SignalR connection closed without exception")),
					                                _ => throw new NotSupportedException($"Unsupported pending close reason: {reason}")
				                                };

				               await SendUpstreamAsync(Result.Ok(new ControllerEventArgs(message)))
					               .ConfigureAwait(false);

				               // Resetting to -1 lets the first count on the next connection be
				               // taken as the new baseline instead of being logged as a gap.
				               _lastMessageCount = -1;
			               };

			return connection;
		}


		/// <summary>
		/// Fire-and-forget. StartNew with an async lambda yields a Task&lt;Task&gt;, and Unwrap
		/// makes the inner task the one that is kept. LongRunning hints at a dedicated thread for
		/// the reader loop.
		/// </summary>
		public Task StartControllerKeepAliveAsync(HubConnection connection)

		{
			var _ = Task.Factory.StartNew(async () => await RunControllerKeepAliveInternalAsync(connection)
				                              .ConfigureAwait(false),
			                              CancellationToken.None,
			                              TaskCreationOptions.LongRunning,
			                              TaskScheduler.Default)
			            .Unwrap();

			return Task.CompletedTask;
		}

		/// <summary>
		/// Drains the "KeepAliveCheck" stream and throws away every item; the steady traffic keeps
		/// the server timeout from firing.
		/// </summary>
		private async Task RunControllerKeepAliveInternalAsync(HubConnection connection)
		{
			try
			{
				var stream = await connection.StreamAsChannelAsync<int>("KeepAliveCheck")
				                             .ConfigureAwait(false);

				await foreach (var _ in stream.ReadAllAsync()
				                              .ConfigureAwait(false))
				{
				}
			}
			catch (Exception e)
			{
				// The stream ends with an exception when the connection closes, so this is
				// expected and logged only at debug level.
				_logger.LogDebug(e,
				                 "KeepAliveCheck of the controller {ControllerName} was stopped",
				                 _controllerSettings?.Name);
			}
		}


		/// <summary>
		/// Run every 15 s by StartAsync: while no connection is up, connects to the controller's
		/// first address and registers this server with the coupling key. A refused key closes the
		/// connection as decoupled; a failed start is reported as ConnectionFailedEvent.
		/// </summary>
		private async Task TryReconnectAsync(string serverHostName)
		{
			// Returns while a connection is Connecting, Connected or Reconnecting, and also when
			// no coupling key is known, since registration needs it.
			if (_connection is { State: not HubConnectionState.Disconnected } || _controllerSettings?.Coupling is null)
			{
				return;
			}

			if (_connection is not null)
			{
				// A disconnected previous connection is disposed before being replaced.
				await _connection.DisposeAsync().ConfigureAwait(false);
			}

			var connection = CreateConnection();
			// _connection is assigned before StartAsync because ConnectAsync, which runs right
			// after, invokes through the field.
			_connection = connection;
			try
			{
				await connection.StartAsync().ConfigureAwait(false);
			}
			catch (Exception e)
			{
				// A failed start clears the field, so the next tick starts from scratch; this
				// failure is reported directly because the Closed handler does not fire for a
				// connection that never opened.
				_connection = null;
				await connection.DisposeAsync().ConfigureAwait(false);
				await SendUpstreamAsync(Result.Ok(new ControllerEventArgs(new ConnectionFailedEvent(e)))).ConfigureAwait(false);
				return;
			}

			// Registers this server with the coupling key and the tester's name; until this
			// succeeds the tester treats the connection as unregistered.
			var response = await ConnectAsync(serverHostName, _controllerSettings.Coupling.Key, _controllerSettings.Name).ConfigureAwait(false);
			if (response.HasErrors)
			{
				// The reason must be set before StopAsync so that the Closed handler, raised by
				// the stop, reports ConnectionDeniedDueToDecoupledEvent instead of a plain
				// disconnect.
				_pendingCloseReason = PendingCloseReason.Decoupled;
				await connection.StopAsync().ConfigureAwait(false);
				return;
			}

			await StartControllerKeepAliveAsync(connection).ConfigureAwait(false);
			// The keep-alive starts before ConnectedEvent goes upstream, and the event carries the
			// start id found through discovery.
			await SendUpstreamAsync(Result.Ok(new ControllerEventArgs(new ConnectedEvent { StartId = await GetStartIdAsync().ConfigureAwait(false) }))).ConfigureAwait(false);
		}

		/// <summary>
		/// The start id the tester announces (SSDP StartGuid), by which discovery leaves connected testers
		/// out of its list; a fresh id when the tester does not tell it.
		/// </summary>
		private async Task<Guid> GetStartIdAsync()
		{
			try
			{
				var tester = await _controllerDiscovery.CheckByNetworkAddressAsync(_controllerSettings!.NetworkAddresses).ConfigureAwait(false);
				// Discovery is asked with all configured addresses. When it finds no tester the
				// fallback is a random Guid, which matches no announced id.
				return tester?.Id ?? Guid.NewGuid();
			}
			catch (Exception e)
			{
				// A discovery failure does not block the ConnectedEvent; only a warning is logged.
				_logger.LogWarning(e, "Start id of {Name} not read", _controllerSettings?.Name);
				return Guid.NewGuid();
			}
		}

		private readonly Func<ILogger<ControllerStreamDataSubscription>> _loggerFactoryForSubscription;
		/// <summary>
		/// Connect in terms of data-transfer to this server.
		/// </summary>
		private async Task<ApiResult> ConnectAsync(string serverHostName,
		                                           string key,
		                                           string patTesterName)
		{
			// Requires _connection to be set; TryReconnectAsync calls this only after a successful
			// start.
			return await _connection!.InvokeAsync<ApiResult>("Connect",
			                                                serverHostName,
			                                                key, patTesterName)
			                         .ConfigureAwait(false);
		}

		/// <summary>
		/// Tell, Ask and the other request methods below share one wire format: target, the
		/// message's simple type name (no namespace), and the message as an object. A null
		/// _connection throws NullReferenceException here instead of giving a failed Result, and
		/// hub errors propagate as exceptions.
		/// </summary>
		public async Task<Result<bool>> TellControllerAsync(IControllerRequest message)
		{
			var response = await _connection!.InvokeAsync<ApiResult>("Tell",
			                                                         ServerMessageTarget.Controller,
			                                                         message.GetType()
			                                                                .Name,
			                                                         message.ToObjectExplicit())
			                                 .ConfigureAwait(false);

			return response.ToServerResult();
		}
		/// <summary>
		/// Same as TellControllerAsync but addressed to the script target.
		/// </summary>
		public async Task<Result<bool>> TellScriptAsync(IControllerRequest message)
		{
			var response = await _connection!.InvokeAsync<ApiResult>("Tell",
			                                                         ServerMessageTarget.Script,
			                                                         message.GetType()
			                                                                .Name,
			                                                         message.ToObjectExplicit())
			                                 .ConfigureAwait(false);

			return response.ToServerResult();
		}
		/// <summary>
		/// Uses the hub's "Ask" method for the script target; the reply is turned into a
		/// Result&lt;bool&gt; the same way as for Tell.
		/// </summary>
		public async Task<Result<bool>> AskScriptAsync(IControllerRequest message)
		{
			var response = await _connection!.InvokeAsync<ApiResult>("Ask",
			                                                         ServerMessageTarget.Script,
			                                                         message.GetType()
			                                                                .Name,
			                                                         message.ToObjectExplicit())
			                                 .ConfigureAwait(false);

			return response.ToServerResult();
		}
		/// <summary>
		/// "Ask" addressed to the controller target.
		/// </summary>
		public async Task<Result<bool>> AskControllerAsync(IControllerRequest message)
		{
			var response = await _connection!.InvokeAsync<ApiResult>("Ask",
			                                                         ServerMessageTarget.Controller,
			                                                         message.GetType()
			                                                                .Name,
			                                                         message.ToObjectExplicit())
			                                 .ConfigureAwait(false);

			return response.ToServerResult();
		}

		/// <summary>
		/// "Tell" addressed to the maintenance target.
		/// </summary>
		public async Task<Result<bool>> TellMaintenanceAsync(IControllerRequest message)
		{
			var response = await _connection!.InvokeAsync<ApiResult>("Tell",
			                                                         ServerMessageTarget.Maintenance,
			                                                         message.GetType()
			                                                                .Name,
			                                                         message.ToObjectExplicit())
			                                 .ConfigureAwait(false);

			return response.ToServerResult();
		}

		/// <summary>
		/// Subscriptions go first, then the ack pipeline and the reconnect timer, then the
		/// connection. With the timer gone, no tick can create a new connection after the current
		/// one is disposed.
		/// </summary>
		public async ValueTask DisposeAsync()
		{
			// A copy is looped over because the removal callback given in StreamDataAsync edits
			// _subscriptions, so the list may change during a subscription's disposal.
			foreach (var subscription in _subscriptions.ToArray())
			{
				await subscription.DisposeAsync()
				                  .ConfigureAwait(false);
			}

			_subscriptions.Clear();
			_acknowledger.Dispose();
			_reconnector?.Dispose();
			_reconnector = null;

			if (_connection != null)
			{
				await _connection.DisposeAsync()
				                 .ConfigureAwait(false);

				_connection = null;
			}
		}

		private readonly ControllerConnectionSettings _setting;
		private HubConnection? _connection;
		private readonly
			ILogger<SignalRControllerConnection> _logger;
		private readonly IControllerVersionNumbers _controllerRepositoryVersion;
		private readonly IControllerDiscovery _controllerDiscovery;
		/// <summary>
		/// Timer subscription from StartAsync; null before start and after disposal.
		/// </summary>
		private IDisposable? _reconnector;
		private ControllerSettings? _controllerSettings;
		/// <summary>
		/// Read and cleared by the Closed handler; TryReconnectAsync sets it when registration is
		/// refused.
		/// </summary>
		private PendingCloseReason? _pendingCloseReason;
		private Exception? _pendingCloseException;
		private readonly IDisposable _acknowledger;

		/// <summary>
		/// Opens the tester's "SubscribeToStream" stream as a channel. The token cancels the
		/// stream, and a null _connection throws.
		/// </summary>
		public async Task<ChannelReader> StartStreamAsync(StartStreamData message,
		                                                  CancellationToken token)
		{
			return await _connection!.StreamAsChannelAsync<StreamDataResultItem>("SubscribeToStream",
			                                                                    message,
			                                                                    token)
			                         .ConfigureAwait(false);
		}

		/// <summary>
		/// The subscription always joins _subscriptions. It starts at once only when the connection
		/// is up, otherwise it is just added to the list. The callback removes it from the list and
		/// is harmless when it was already removed.
		/// </summary>
		public async Task<IControlledStream> StreamDataAsync(StartStreamData request,
		                                                     IStreamDataResultItemSubscriptionTarget target)
		{
			var subscription = new ControllerStreamDataSubscription(_loggerFactoryForSubscription.Invoke(),
			                                                        target,
			                                                        _basicSchedulerFactory.Invoke(),
			                                                        request,
			                                                        s =>
			                                                        {
				                                                        if (_subscriptions.Contains(s))
				                                                        {
					                                                        _subscriptions.Remove(s);
				                                                        }

				                                                        return Task.CompletedTask;
			                                                        })
			{
				Connection = this
			};

			_subscriptions.Add(subscription);

			if (_connection?.State == HubConnectionState.Connected)
			{
				await subscription.StartAsync()
				                  .ConfigureAwait(false);
			}


			return subscription;
		}

		/// <summary>
		/// Certificate check for the persistent connection: a certificate without policy errors
		/// passes. Otherwise it passes only when its thumbprint equals the one stored with the
		/// coupling.
		/// </summary>
		private bool OnServerCertificateCustomValidation(HttpRequestMessage _,
		                                                 X509Certificate2? cert,
		                                                 X509Chain? _2,
		                                                 SslPolicyErrors sslPolicyErrors)
		{
			if (sslPolicyErrors == SslPolicyErrors.None)
			{
				return true;
			}

			// The null-conditional chain yields null when settings, coupling or thumbprint is
			// missing, and null != false is true. So a missing or blank stored thumbprint rejects
			// the certificate, and only a non-blank one reaches the comparison.
			if (_controllerSettings?.Coupling?.CertificateThumbprint?.IsNullOrWhiteSpace() != false)
			{
				return false;
			}


			if (cert != null)
			{
				var certificate = cert!;

				// Case is ignored, so a stored "ab12cd" matches a certificate thumbprint "AB12CD".
				return certificate.Thumbprint.Equals(_controllerSettings.Coupling.CertificateThumbprint,
				                                     StringComparison.OrdinalIgnoreCase);
			}

			return false;
		}
	}
