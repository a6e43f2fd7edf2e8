namespace RenneTra.Server.Mqtt
{
    using System.Text;
    using global::MQTTnet;
    using global::MQTTnet.Protocol;
    using global::MQTTnet.Server;
    using Microsoft.Extensions.Logging;

    public class MqttServerConnection
        : IMqttServerConnection
    {
        private readonly ILogger<MqttServerConnection> _logger;

        private readonly IMqttServer _server;

        private readonly MqttServiceSettings _config;

        private readonly string _clientId = "Controller";

        public MqttServerConnection(
            ILogger<MqttServerConnection> logger,
            MqttServiceSettings config)
        {
            _logger = logger;

            _server = new MqttFactory().CreateMqttServer();
            _config = config;
        }

        public string ClientId => _clientId;

        public void RegisterTopicSubscribed(
            Func<ClientSubscribedTopicEvent, Task> handler)
        {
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
            _server.UseClientDisconnectedHandler(
                args =>
                {
                    var result = new ClientDisconnected
                    {
                        ClientId = args.ClientId
                    };

                    return handler.Invoke(result);
                });
        }

        public void RegisterMessageReceived(
            Func<ApplicationMessageEvent, Task> handler)
        {
            _server.UseApplicationMessageReceivedHandler(
                args =>
                {
                    var result = new ApplicationMessageEvent(args);

                    return handler.Invoke(result);
                });
        }

        private IMqttServerOptions CreateMqttServerOptions()
        {
            var builder = new MqttServerOptionsBuilder();
            return builder
                .WithClientId(this.ClientId)

                .WithDefaultEndpointPort(_config.Port)
                .WithoutEncryptedEndpoint()

                .WithConnectionValidator(
                    context =>
                    {
                        var user = _config.Users.FirstOrDefault(
                            u => u.UserName == context.Username);

                        if (user == null)
                        {
                            // Login failed, ReasonCode 0x86(134) Bad Username Or Password
                            context.ReasonCode = MqttConnectReasonCode.BadUsernameOrPassword;
                            this.LogMessage(context);

                            return;
                        }

                        if (context.Username != user.UserName)
                        {
                            // Username is invalid
                            context.ReasonCode = MqttConnectReasonCode.BadUsernameOrPassword;
                            this.LogMessage(context);

                            return;
                        }

                        if (context.Password != user.Password)
                        {
                            // Password is invalid
                            context.ReasonCode = MqttConnectReasonCode.BadUsernameOrPassword;
                            this.LogMessage(context);
                            return;
                        }

                        // If all is valid, reason code = Success(0)
                        context.ReasonCode = MqttConnectReasonCode.Success;
                        this.LogMessage(context);
                    })

                .WithSubscriptionInterceptor(
                    context =>
                    {
                        // Accept subscription
                        context.AcceptSubscription = true;
                        this.LogMessage(context, true);
                    })

                .WithApplicationMessageInterceptor(
                    context =>
                    {
                        // Accept application message publishing
                        context.AcceptPublish = true;
                        this.LogMessage(context);
                    })

                .Build();
        }

        private void LogMessage(MqttApplicationMessageInterceptorContext context)
        {
            _logger.LogTrace(
                "Message: ClientId = {ClientId}, Topic = {Topic}, Payload = {Payload}, QoS = {Qos}, Retain-Flag = {RetainFlag}",
                context.ClientId,
                context.ApplicationMessage?.Topic,
                context.ApplicationMessage?.Payload == null ? null : Encoding.UTF8.GetString(context.ApplicationMessage.Payload),
                context.ApplicationMessage?.QualityOfServiceLevel,
                context.ApplicationMessage?.Retain);
        }

        private void LogMessage(MqttSubscriptionInterceptorContext context, bool successful)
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

        private void LogMessage(MqttConnectionValidatorContext context)
        {
            _logger.LogInformation(
                "New connection: ClientId = {ClientId}, Endpoint = {Endpoint}, Username = {UserName}, CleanSession = {CleanSession}",
                context.ClientId,
                context.Endpoint,
                context.Username,
                context.CleanSession);
        }

        public async Task StartAsync(CancellationToken token)
        {
            var options = this.CreateMqttServerOptions();
            await _server.StartAsync(options)
                         .ConfigureAwait(false);
        }

        public async Task PublishAsync(MessageToSend messageToSend)
        {
            var message = new MqttApplicationMessageBuilder()
                          .WithPayload(messageToSend.Payload)
                          .WithContentType(messageToSend.ContentType)
                          .WithResponseTopic(messageToSend.ResponseTopic)
                          .WithTopic(messageToSend.Topic)
                          .WithExactlyOnceQoS()
                          .Build();

            await _server.PublishAsync(message)
                         .ConfigureAwait(false);
        }

        public void Dispose()
        {
            _server.Dispose();
        }
    }
}
