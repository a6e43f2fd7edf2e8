/*
 * Hosts the MQTT broker as a plain TCP endpoint and checks logins against the configured user
 * list. It accepts every subscription and publish and logs it. Callers register handlers for
 * subscriptions, disconnects and published messages, which get the broker's event arguments
 * converted into this namespace's own event types, and should do so before StartAsync.
 * PublishAsync injects messages in the server's own client id, and Dispose stops the broker if it
 * runs and then frees it.
 */
namespace RenneTra.Server.Mqtt
{
    using System.Buffers;
    using System.Text;
    using global::MQTTnet;
    using global::MQTTnet.Protocol;
    using global::MQTTnet.Server;
    using Microsoft.Extensions.Logging;

    public class MqttServerConnection
        : IMqttServerConnection
    {
        private readonly ILogger<MqttServerConnection> _logger;

        private readonly MqttServer _server;

        private readonly MqttServiceSettings _config;

        /// <summary>
        /// Sender id of every injected message; StreamServer compares incoming ClientIds with it to
        /// skip the server's own messages.
        /// </summary>
        private readonly string _clientId = "Controller";

        public MqttServerConnection(
            ILogger<MqttServerConnection> logger,
            MqttServiceSettings config)
        {
            _logger = logger;
            _config = config;

            // MQTTnet 5 takes the options when the server is made, and the checks that the options
            // builder used to carry are event handlers now; both are set up here, before any
            // handler is registered and before StartAsync.
            _server = new MqttServerFactory().CreateMqttServer(this.CreateMqttServerOptions());
            _server.ValidatingConnectionAsync += this.ValidateConnectionAsync;
            // Every subscription is accepted, so the log call here always takes the successful
            // branch.
            _server.InterceptingSubscriptionAsync += context =>
            {
                // Accept subscription
                context.ProcessSubscription = true;
                this.LogMessage(context, true);
                return Task.CompletedTask;
            };
            // Attached in the constructor, so this interceptor is on the event before any handler
            // added by RegisterMessageReceived; each publish reaches both.
            _server.InterceptingPublishAsync += context =>
            {
                // Accept application message publishing
                context.ProcessPublish = true;
                this.LogMessage(context);
                return Task.CompletedTask;
            };
        }

        public string ClientId => _clientId;

        public void RegisterTopicSubscribed(
            Func<ClientSubscribedTopicEvent, Task> handler)
        {
            // Each subscription is reported with only the topic filter's topic and the client id.
            _server.UseTopicSubscribedHandler(
                args =>
                {
                    var result = new ClientSubscribedTopicEvent
                    {
                        Topic = args.TopicFilter.Topic,
                        ClientId = args.ClientId
                    };

                    return handler.Invoke(result);
                });
        }

        public void RegisterClientDisconnected(
            Func<ClientDisconnected, Task> handler)
        {
            // Only the client id is passed on; the handler's task is returned so the broker can
            // await it.
            _server.ClientDisconnectedAsync +=
                args =>
                {
                    var result = new ClientDisconnected
                    {
                        ClientId = args.ClientId
                    };

                    return handler.Invoke(result);
                };
        }

        public void RegisterMessageReceived(
            Func<ApplicationMessageEvent, Task> handler)
        {
            // The broker sees every message a client publishes in its publish interceptor; the
            // handler's verdict becomes the acknowledgement's reason code.
            _server.InterceptingPublishAsync +=
                args =>
                {
                    // The event keeps args, so the handler's MessageHandledSuccessful or
                    // MessageHandledUnSuccessful call sets the reason code on this publish's
                    // response.
                    var result = new ApplicationMessageEvent(args);

                    return handler.Invoke(result);
                };
        }

        private MqttServerOptions CreateMqttServerOptions()
        {
            // Only an unencrypted endpoint on the configured port is opened.
            var builder = new MqttServerOptionsBuilder()
                .WithDefaultEndpoint()
                .WithDefaultEndpointPort(_config.Port)
                .WithoutEncryptedEndpoint();

            // Without a configured address the endpoint keeps the builder's default binding; each
            // address family is set on its own.
            if (_config.BoundAddress is not null)
            {
                builder = builder.WithDefaultEndpointBoundIPAddress(_config.BoundAddress);
            }

            if (_config.BoundIPv6Address is not null)
            {
                builder = builder.WithDefaultEndpointBoundIPV6Address(_config.BoundIPv6Address);
            }

            return builder.Build();
        }

        private Task ValidateConnectionAsync(ValidatingConnectionEventArgs context)
        {
            // Users are matched by exact, case-sensitive user name, and with duplicate names the
            // first entry wins. A null user name matches only a configured user whose name is also
            // null.
            var user = _config.Users.FirstOrDefault(
                u => u.UserName == context.UserName);

            // Unknown users and wrong passwords get the same reason code, so a client can't tell
            // which check failed.
            if (user == null)
            {
                // Login failed, ReasonCode 0x86(134) Bad Username Or Password
                context.ReasonCode = MqttConnectReasonCode.BadUserNameOrPassword;
                this.LogMessage(context);

                return Task.CompletedTask;
            }

            if (context.UserName != user.UserName)
            {
                // Username is invalid
                context.ReasonCode = MqttConnectReasonCode.BadUserNameOrPassword;
                this.LogMessage(context);

                return Task.CompletedTask;
            }

            // Plain string comparison: a user configured with password "x" who sends "X" gets
            // BadUserNameOrPassword.
            if (context.Password != user.Password)
            {
                // Password is invalid
                context.ReasonCode = MqttConnectReasonCode.BadUserNameOrPassword;
                this.LogMessage(context);
                return Task.CompletedTask;
            }

            // If all is valid, reason code = Success(0)
            context.ReasonCode = MqttConnectReasonCode.Success;
            this.LogMessage(context);
            return Task.CompletedTask;
        }

        private void LogMessage(InterceptingPublishEventArgs context)
        {
            // The payload is only copied and decoded when Trace is on, so busy brokers don't pay
            // for it.
            if (!_logger.IsEnabled(LogLevel.Trace))
            {
                return;
            }

            _logger.LogTrace(
                "Message: ClientId = {ClientId}, Topic = {Topic}, Payload = {Payload}, QoS = {Qos}, Retain-Flag = {RetainFlag}",
                context.ClientId,
                context.ApplicationMessage?.Topic,
                context.ApplicationMessage == null ? null : Encoding.UTF8.GetString(context.ApplicationMessage.Payload.ToArray()),
                context.ApplicationMessage?.QualityOfServiceLevel,
                context.ApplicationMessage?.Retain);
        }

        private void LogMessage(InterceptingSubscriptionEventArgs context, bool successful)
        {
            if (successful)
            {
                _logger.LogInformation(
                    "New subscription: ClientId = {ClientId}, TopicFilter = {TopicFilter}",
                    context.ClientId,
                    context.TopicFilter);
            }
            else
            {
                _logger.LogInformation(
                    "Subscription failed for clientId = {ClientId}, TopicFilter = {TopicFilter}",
                    context.ClientId,
                    context.TopicFilter);
            }
        }

        private void LogMessage(ValidatingConnectionEventArgs context)
        {
            _logger.LogInformation(
                "New connection: ClientId = {ClientId}, Endpoint = {Endpoint}, Username = {UserName}, CleanSession = {CleanSession}, Result = {ReasonCode}",
                context.ClientId,
                context.RemoteEndPoint,
                context.UserName,
                context.CleanSession,
                context.ReasonCode);
        }

        public async Task StartAsync(CancellationToken token)
        {
            await _server.StartAsync()
                         .ConfigureAwait(false);
        }

        /// <summary>
        /// Every outgoing message uses QoS ExactlyOnce; content type and response topic are set
        /// only when non-empty, so empty strings leave them unset on the message.
        /// </summary>
        public async Task PublishAsync(MessageToSend messageToSend)
        {
            var builder = new MqttApplicationMessageBuilder()
                          .WithPayload(messageToSend.Payload)
                          .WithTopic(messageToSend.Topic)
                          .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.ExactlyOnce);

            if (!string.IsNullOrEmpty(messageToSend.ContentType))
            {
                builder = builder.WithContentType(messageToSend.ContentType);
            }

            if (!string.IsNullOrEmpty(messageToSend.ResponseTopic))
            {
                builder = builder.WithResponseTopic(messageToSend.ResponseTopic);
            }

            // Sent in the server's own name, so its message handler can tell these apart.
            var message = new InjectedMqttApplicationMessage(builder.Build())
            {
                SenderClientId = this.ClientId
            };

            await _server.InjectApplicationMessage(message)
                         .ConfigureAwait(false);
        }

        /// <summary>
        /// Stopping blocks until the broker has stopped, and only runs if the broker was started. A
        /// failed stop is logged rather than thrown, so Dispose still goes on to free the server.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_server.IsStarted)
                {
                    _server.StopAsync().GetAwaiter().GetResult();
                }
            }
            catch (Exception e)
            {
                _logger.LogWarning(e, "Error stopping MQTT-Server");
            }

            _server.Dispose();
        }
    }
}
