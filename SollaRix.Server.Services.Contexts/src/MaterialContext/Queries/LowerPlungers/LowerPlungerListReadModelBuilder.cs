/*
 * Keeps the lower plunger list read model in step with events from both the lower plunger and the
 * material type aggregates. Plunger events insert, overwrite or delete a row, and create and
 * change first resolve the material type from the material type read model and store a copy on the
 * row. Material type changes and deletes then walk every plunger row that points at that type and
 * rewrite its copy. Lookups by id fall back to the type whose short name is "--" and run through a
 * sync policy taken from the Polly registry.
 */
namespace SollaRix.Server.Services.Contexts.MaterialContext.Queries.LowerPlungers;

using System.Collections.Generic;
using System.Runtime.InteropServices;

using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.LowerPlungers.Aggregate;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.LowerPlungers.Events;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.MaterialTypes.Aggregate;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.MaterialTypes.Events;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.MaterialTypes;

using MediatR;

using Microsoft.Extensions.Logging;

using Polly.Registry;

using MaterialType = SollaRix.Server.Services.Contexts.MaterialContext.Queries.MaterialTypes.MaterialType;

[ComVisible(false)]
public class LowerPlungerListReadModelBuilder : CatchupReadModelBuilderBase
{
    /// <summary>
    /// The material type reader only supplies the copies stored on plunger rows; the plunger reader
    /// and writer own the list model itself.
    /// </summary>
    private readonly IReadModelReader<MaterialType> _materialTypeReader;
    private readonly IPolicyRegistry<Contract.Infrastructure.Commands.CommandPolicyEnum> _policyRegistry;
    private readonly IReadModelReader<LowerPlunger> _reader;
    private readonly ILogger<LowerPlungerListReadModelBuilder> _logger;
    private readonly IReadModelWriter<LowerPlunger> _writer;

    public LowerPlungerListReadModelBuilder
        (
            ILogger<LowerPlungerListReadModelBuilder> logger,
            IReadModelWriter<LowerPlunger> writer,
            IReadModelReader<LowerPlunger> reader,
            IReadModelReader<MaterialType> materialTypeReader,
            ICatchupSubscriptionHandler subscription,
            IAggregatePositionRepository<LowerPlungerListReadModelBuilder> position,
            IPolicyRegistry<Contract.Infrastructure.Commands.CommandPolicyEnum> policyRegistry,
            IMediator mediator
        )
        : base(subscription, logger, mediator)
    {
        // Set to 30, while the material type builder whose model every lookup here reads uses 20;
        // the base class decides what the number does.
        RestorePriority = 30;
        _logger = logger;
        _writer = writer;
        _reader = reader;
        _materialTypeReader = materialTypeReader;
        _policyRegistry = policyRegistry;

        // Both aggregate types are listed because this builder handles events from each of them.
        Register(position, new ProjectionSettings(new List<Type>
        {
            typeof(LowerPlungerAggregate),
            typeof(MaterialTypeAggregate),
        }, typeof(LowerPlungerListReadModelBuilder)));

        // Each registration binds one event type to the HandleAsync overload picked by its
        // parameter type.
        subscription.RegisterEventHandler<LowerPlungerCreated>(HandleAsync);
        subscription.RegisterEventHandler<LowerPlungerChanged>(HandleAsync);
        subscription.RegisterEventHandler<LowerPlungerDeleted>(HandleAsync);

        subscription.RegisterEventHandler<MaterialTypeDeleted>(HandleAsync);
        subscription.RegisterEventHandler<MaterialTypeChanged>(HandleAsync);
    }

    /// <summary>
    /// Copies the changed material type onto every plunger row that references it. The copy is
    /// whatever the material type read model holds at this moment.
    /// </summary>
    private async Task HandleAsync(MaterialTypeChanged @event)
    {
        var materialType = GetMaterialType(@event.AggregateId);
        // Rows are matched on the id of their stored copy and upserted one by one, each write
        // awaited before the next.
        var result = _reader.Get().Where(item => item.MaterialType.ResponseId == @event.AggregateId);

        foreach (var item in result)
        {
            item.MaterialType = materialType;
            await _writer.UpsertAsync(item).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Builds a new row with the material type resolved from the event's MaterialTypeId; an id the
    /// material type model does not hold yields the "--" type.
    /// </summary>
    private Task HandleAsync(LowerPlungerCreated @event)
    {
        var materialType = GetMaterialType(@event.MaterialTypeId);
        return _writer.UpsertAsync(new LowerPlunger(@event.AggregateId, @event.VersionNumber, @event.Matchcode, @event.Description, @event.Height, materialType, @event.Base64Picture));
    }

    private Task HandleAsync(LowerPlungerChanged @event)
    {
        // Single throws when no row or several rows have the id, so a change for an unknown
        // plunger fails the handler rather than adding a row.
        var lowerPlunger = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        var materialType = GetMaterialType(@event.MaterialTypeId);

        // Every field, the version included, is overwritten from the event before the same object
        // is upserted.
        lowerPlunger.Description = @event.Description;
        lowerPlunger.Matchcode = @event.Matchcode;
        lowerPlunger.MaterialType = materialType;
        lowerPlunger.VersionNumber = @event.VersionNumber;
        lowerPlunger.Height = @event.Height;
        lowerPlunger.Base64Picture = @event.Base64Picture;

        return _writer.UpsertAsync(lowerPlunger);
    }

    private Task HandleAsync(LowerPlungerDeleted @event)
    {
        // Single here too, so a delete for a plunger with no row throws.
        var lowerPlunger = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);

        return _writer.DeleteAsync(lowerPlunger);
    }

    /// <summary>
    /// The lookup runs inside the MediumPolicy sync policy from the registry, so a failing read is
    /// handled as that policy defines.
    /// </summary>
    private MaterialType GetMaterialType(Guid materialTypeId) => _policyRegistry
        .Get<Polly.ISyncPolicy<MaterialType>>(Contract.Infrastructure.Commands.CommandPolicyEnum.MediumPolicy)
        .Execute(() =>
        {
            _logger.LogTrace("Trying to get MaterialData with Id: {MaterialTypeId}", materialTypeId);
            // Returns the type with the given id, else the type with ShortName "--", else null.
            // SingleOrDefault throws if two entries match. For example, an event naming a type
            // already deleted gets the "--" entry.
            return _materialTypeReader.Get().SingleOrDefault(item => item.ResponseId == materialTypeId)
                                     ?? _materialTypeReader.Get().SingleOrDefault(item => item.ShortName == "--");
        });

    /// <summary>
    /// Points every plunger that used the deleted type at the "--" type, so no row keeps a copy of
    /// a type that no longer exists.
    /// </summary>
    private async Task HandleAsync(MaterialTypeDeleted @event)
    {
        // Unlike GetMaterialType this uses Single without the policy, so it throws at once when
        // there is no "--" type or more than one.
        var unknownMaterialType = _materialTypeReader.Get().Single(item => item.ShortName == "--");
        var result = _reader.Get().Where(item => item.MaterialType.ResponseId == @event.AggregateId);

        foreach (var item in result)
        {
            item.MaterialType = unknownMaterialType;
            await _writer.UpsertAsync(item).ConfigureAwait(false);
        }
    }
}
