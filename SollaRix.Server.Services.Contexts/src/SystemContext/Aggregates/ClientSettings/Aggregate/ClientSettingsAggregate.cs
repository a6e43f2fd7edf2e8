/*
 * Event-sourced aggregate for client settings: a create command produces a ClientSettingsCreated
 * event, a change command produces ClientSettingsChanged, and stored events can be replayed to
 * rebuild the aggregate. All three public constructors first run the logger-only constructor,
 * which creates the snapshot and registers the change processor, so each instance can process
 * change commands.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Events;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Aggregate
{
    public class ClientSettingsAggregate : AggregateBase
    {
        private ClientSettingsSnapshot _snapShot;

        /// <summary>
        /// Chains to the setup constructor before HydrateWith, so the snapshot and processor exist
        /// while events are replayed.
        /// </summary>
        public ClientSettingsAggregate(IEnumerable<IAggregateEvent> events, ILogger logger) : this(logger)
        {
            HydrateWith(events);
        }

        public ClientSettingsAggregate(ILogger logger) : base(logger)
        {
            _snapShot = CreateSnapshot<ClientSettingsSnapshot>();

            RegisterProcessor<ChangeClientSettings>(Process);
        }

        public ClientSettingsAggregate(CreateClientSettings command, ILogger logger) : this(logger)
        {
            var clientSettingsCreated = ToEvent<ClientSettingsCreated>(command);

            clientSettingsCreated.VersionNumber = command.VersionNumber;
            clientSettingsCreated.ModulePath = command.ModulePath;
            clientSettingsCreated.LogToConsoleIsActive = command.LogToConsoleIsActive;
            clientSettingsCreated.LogToAmqpIsActive = command.LogToAmqpIsActive;
            clientSettingsCreated.LogToAmqpHostName = command.LogToAmqpHostName;
            clientSettingsCreated.LogToAmqpPassword = command.LogToAmqpPassword;
            clientSettingsCreated.LogToAmqpUsername = command.LogToAmqpUsername;
            clientSettingsCreated.LogToFileIsActive = command.LogToFileIsActive;
            clientSettingsCreated.LogToFilePath = command.LogToFilePath;
            clientSettingsCreated.ClientVersion = new Version(0, 0, 0, 0);
            clientSettingsCreated.ClientBuildDate = DateTimeOffset.UnixEpoch;
            // The level is copied only when present, so a null level leaves the event's default
            // value.
            if (command.LogEventLevel.HasValue)
                clientSettingsCreated.LogEventLevel = command.LogEventLevel.Value;

            AddEvent(clientSettingsCreated);
        }

        /// <summary>
        /// The setter casts, so assigning any snapshot that is not a ClientSettingsSnapshot throws
        /// InvalidCastException.
        /// </summary>
        public override ISnapshot Snapshot
        {
            get => _snapShot;
            protected set => _snapShot = (ClientSettingsSnapshot)value;
        }

        /// <summary>
        /// Unlike the create path, VersionNumber is not assigned here, and client version and build
        /// date are taken from the command.
        /// </summary>
        private void Process(ChangeClientSettings command)
        {
            var clientSettingsChanged = ToEvent<ClientSettingsChanged>(command);
            clientSettingsChanged.ModulePath = command.ModulePath;
            clientSettingsChanged.LogToConsoleIsActive = command.LogToConsoleIsActive;
            clientSettingsChanged.LogToAmqpIsActive = command.LogToAmqpIsActive;
            clientSettingsChanged.LogToAmqpHostName = command.LogToAmqpHostName;
            clientSettingsChanged.LogToAmqpPassword = command.LogToAmqpPassword;
            clientSettingsChanged.LogToAmqpUsername = command.LogToAmqpUsername;
            clientSettingsChanged.LogToFileIsActive = command.LogToFileIsActive;
            clientSettingsChanged.LogToFilePath = command.LogToFilePath;
            clientSettingsChanged.ClientVersion = command.ClientVersion;
            clientSettingsChanged.ClientBuildDate = command.ClientBuildDate;
            if (command.LogEventLevel.HasValue) clientSettingsChanged.LogEventLevel = command.LogEventLevel.Value;

            AddEvent(clientSettingsChanged);
        }
    }
}
