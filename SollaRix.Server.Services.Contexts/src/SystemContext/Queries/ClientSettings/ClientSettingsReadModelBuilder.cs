/*
 * Turns the client settings aggregate's events into ClientSettings read models, matched by
 * ResponseId against the event's aggregate id. The constructor registers the stored position and
 * projection settings with the base class, then wires handlers on the catch-up subscription. A
 * creation event builds a new model and upserts it. A change event reads the existing model,
 * overwrites it and upserts it again. Reads go through _reader and writes through _writer, so a
 * change for an aggregate depends on its creation having been projected first.
 */
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Aggregate;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Events;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.SystemContext.Queries.ClientSettings;

/// <summary>
/// Keeps one ClientSettings read model per aggregate in step with its events.
/// </summary>
public class ClientSettingsReadModelBuilder : CatchupReadModelBuilderBase
{
    /// <summary>
    /// Used by the change handler and the not-processed callback to find the existing model for an
    /// aggregate.
    /// </summary>
    private readonly IReadModelReader<ClientSettings> _reader;
    private readonly IReadModelWriter<ClientSettings> _writer;

    public ClientSettingsReadModelBuilder(IReadModelReader<ClientSettings> reader,
        IReadModelWriter<ClientSettings> writer,
        ICatchupSubscriptionHandler subscription, ILogger<ClientSettingsReadModelBuilder> logger,
        IAggregatePositionRepository<ClientSettingsReadModelBuilder> clientSettingsAggregatePosition,
        IMediator mediator) : base(
        subscription, logger, mediator)
    {
        _reader = reader;
        _writer = writer;

        // The position repository and the aggregate and builder types are handed to the base class
        // before any handlers are wired on the subscription.
        Register(clientSettingsAggregatePosition,
            new ProjectionSettings(typeof(ClientSettingsAggregate),
                typeof(ClientSettingsReadModelBuilder)));
        
        // Events without their own handler only advance the stored version number of the matching
        // model.
        subscription.NotProcessedCallback = x => WriteVersionNumberAsync(x, _reader, _writer,
            item => item.ResponseId == x.AggregateId);
        // Both handlers are named HandleAsync, and the method group resolves to the overload whose
        // parameter matches the generic type argument.
        subscription.RegisterEventHandler<ClientSettingsChanged>(HandleAsync);
        subscription.RegisterEventHandler<ClientSettingsCreated>(HandleAsync);
    }

    /// <summary>
    /// Creates the full model from the event; a later ClientSettingsChanged replaces every field.
    /// </summary>
    private Task HandleAsync(ClientSettingsCreated @event)
    {
        // The id and version go through the constructor and the other settings through the
        // initializer, so every field the change handler overwrites is also set here.
        var model = new ClientSettings(
            @event.AggregateId,
            @event.VersionNumber)
        {
            ModulePath = @event.ModulePath,
            LogToConsoleIsActive = @event.LogToConsoleIsActive,
            LogToAmqpIsActive = @event.LogToAmqpIsActive,
            LogToAmqpHostName = @event.LogToAmqpHostName,
            LogToAmqpPassword = @event.LogToAmqpPassword,
            LogToAmqpUsername = @event.LogToAmqpUsername,
            LogToFileIsActive = @event.LogToFileIsActive,
            LogToFilePath = @event.LogToFilePath,
            LogEventLevel = @event.LogEventLevel,
            ClientVersion = @event.ClientVersion,
            ClientBuildDate = @event.ClientBuildDate
        };

        // The caller receives the writer's task directly; nothing is awaited here.
        return _writer.UpsertAsync(model);
    }

    private Task HandleAsync(ClientSettingsChanged @event)
    {
        // Single throws if creation was not projected first.
        var clientSettings = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);

        // Every field is overwritten, so a changed event must carry the complete settings, not a
        // partial update.
        clientSettings.VersionNumber = @event.VersionNumber;
        clientSettings.ModulePath = @event.ModulePath;
        clientSettings.LogToConsoleIsActive = @event.LogToConsoleIsActive;
        clientSettings.LogToAmqpIsActive = @event.LogToAmqpIsActive;
        clientSettings.LogToAmqpHostName = @event.LogToAmqpHostName;
        clientSettings.LogToAmqpPassword = @event.LogToAmqpPassword;
        clientSettings.LogToAmqpUsername = @event.LogToAmqpUsername;
        clientSettings.LogToFileIsActive = @event.LogToFileIsActive;
        clientSettings.LogToFilePath = @event.LogToFilePath;
        clientSettings.LogEventLevel = @event.LogEventLevel;
        clientSettings.ClientVersion = @event.ClientVersion;
        clientSettings.ClientBuildDate = @event.ClientBuildDate;

        // The object read from _reader is modified in place and written back, now carrying the
        // change event's VersionNumber.
        return _writer.UpsertAsync(clientSettings);
    }
}
