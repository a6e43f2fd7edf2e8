/*
 * Keeps the upper plunger read model in step with events from both the upper plunger and the
 * material type aggregates. Upper plunger create, change and delete events add, update or remove
 * one record, and the embedded material type is looked up by id through a retry policy. Material
 * type change and delete events rewrite each stored upper plunger that embeds that type, giving it
 * either the current copy or the placeholder type whose short name is "--". That placeholder must
 * exist in the material type read model for the delete handler and the lookup fallback to work.
 */
using System.Runtime.InteropServices;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.MaterialTypes.Aggregate;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.MaterialTypes.Events;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.UpperPlungers.Aggregate;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.UpperPlungers.Events;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.MaterialTypes;
using MediatR;
using Microsoft.Extensions.Logging;
using SollaRix.Server.Contract.Infrastructure.Commands;
using Polly;
using Polly.Registry;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Queries.UpperPlungers;

[ComVisible(false)]
public class UpperPlungerListReadModelBuilder : CatchupReadModelBuilderBase
{
    private readonly IReadModelReader<MaterialType> _materialTypeReader;
    private readonly IPolicyRegistry<CommandPolicyEnum> _policyRegistry;
    private readonly IReadModelReader<UpperPlunger> _reader;
    private readonly ILogger<UpperPlungerListReadModelBuilder> _logger;
    private readonly IReadModelWriter<UpperPlunger> _writer;

    public UpperPlungerListReadModelBuilder(ILogger<UpperPlungerListReadModelBuilder> logger,
        IReadModelWriter<UpperPlunger> writer, IReadModelReader<UpperPlunger> reader,
        IReadModelReader<MaterialType> materialTypeReader, ICatchupSubscriptionHandler subscription,
        IAggregatePositionRepository<UpperPlungerListReadModelBuilder> position, IPolicyRegistry<CommandPolicyEnum> policyRegistry,
        IMediator mediator)
        : base(subscription, logger, mediator)
    {
        RestorePriority = 30;
        _logger = logger;
        _writer = writer;
        _reader = reader;
        _materialTypeReader = materialTypeReader;
        _policyRegistry = policyRegistry;

        // Lists both aggregate types whose events this projection reads, matching the two groups
        // of handlers registered below.
        Register(position,
            new ProjectionSettings(new List<Type>
            {
                typeof(UpperPlungerAggregate), typeof(MaterialTypeAggregate)
            },
            typeof(UpperPlungerListReadModelBuilder)));

        // Each event type is bound to the HandleAsync overload whose parameter matches the generic
        // argument.
        subscription.RegisterEventHandler<UpperPlungerCreated>(HandleAsync);
        subscription.RegisterEventHandler<UpperPlungerChanged>(HandleAsync);
        subscription.RegisterEventHandler<UpperPlungerDeleted>(HandleAsync);

        subscription.RegisterEventHandler<MaterialTypeDeleted>(HandleAsync);
        subscription.RegisterEventHandler<MaterialTypeChanged>(HandleAsync);
    }

    public async Task HandleAsync(MaterialTypeChanged @event)
    {
        // Resolved once and shared by every affected record; an unknown id falls back to the "--"
        // placeholder, and the result is null if that placeholder is missing too.
        var newMt = GetMaterialType(@event.AggregateId);

        // Matches on the embedded material type's id, not on the upper plunger's own id.
        var materialTypes = _reader.Get().Where(item => item.MaterialType.ResponseId == @event.AggregateId);

        foreach (var materialType in materialTypes)
        {
            materialType.MaterialType = newMt;
            await _writer.UpsertAsync(materialType).ConfigureAwait(false);
        }
    }

    public Task HandleAsync(UpperPlungerCreated @event)
    {
        // An unknown material type id falls back to the placeholder, so creation still writes a
        // record.
        var materialType = GetMaterialType(@event.MaterialTypeId);

        return _writer.UpsertAsync(new UpperPlunger(@event.AggregateId, @event.VersionNumber, @event.Matchcode,
            @event.Description, materialType, @event.Base64Picture));
    }

    public Task HandleAsync(UpperPlungerChanged @event)
    {
        // Single throws when the record is missing or duplicated, so a change event for an unknown
        // upper plunger fails this handler.
        var upperPlunger = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);

        var materialType = GetMaterialType(@event.MaterialTypeId);

        upperPlunger.Description = @event.Description;
        upperPlunger.Matchcode = @event.Matchcode;
        upperPlunger.MaterialType = materialType;
        // The version comes from the event, so the record carries the version of the last event
        // applied to it.
        upperPlunger.VersionNumber = @event.VersionNumber;
        upperPlunger.Base64Picture = @event.Base64Picture;

        return _writer.UpsertAsync(upperPlunger);
    }

    public Task HandleAsync(UpperPlungerDeleted @event)
    {
        // Single throws here as well when no record has this id, so the delete fails instead of
        // being skipped.
        var upperPlunger = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);

        return _writer.DeleteAsync(upperPlunger);
    }

    /// <summary>
    /// Resolves a material type by id and falls back to the "--" placeholder when the id is
    /// unknown; it returns null only when neither exists. SingleOrDefault throws on duplicate ids
    /// or duplicate placeholders.
    /// </summary>
    public MaterialType? GetMaterialType(Guid materialTypeId)
    {
        // The registry must hold a synchronous policy for MaterialType? under this key, or the
        // lookup fails before any read happens.
        var policy = _policyRegistry.Get<ISyncPolicy<MaterialType?>>(CommandPolicyEnum.ReadModelPolicy);

        return policy.Execute(() =>
        {
            _logger.LogTrace("Trying to get MaterialData with Id: {MaterialTypeId}", materialTypeId);
            var first = _materialTypeReader.Get().SingleOrDefault(item => item.ResponseId == materialTypeId);

            if (first == null)
                first = _materialTypeReader.Get().SingleOrDefault(item => item.ShortName == "--");

            return first;
        });
    }

    public async Task HandleAsync(MaterialTypeDeleted @event)
    {
        // Unlike GetMaterialType, this uses Single, so the handler throws when the placeholder is
        // missing or duplicated, even if no upper plunger uses the deleted type.
        var unknownMaterialType = _materialTypeReader.Get().Single(item => item.ShortName == "--");

        var materialTypes = _reader.Get().Where(item => item.MaterialType.ResponseId == @event.AggregateId);

        foreach (var materialType in materialTypes)
        {
            materialType.MaterialType = unknownMaterialType;
            await _writer.UpsertAsync(materialType).ConfigureAwait(false);
        }
    }
}
