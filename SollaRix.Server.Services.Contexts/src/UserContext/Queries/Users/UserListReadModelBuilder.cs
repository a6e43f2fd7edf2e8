/*
 * Keeps the User read model in step with the user aggregate's events. The constructor registers
 * this builder's position store and projection settings with the base class, then gives the
 * catch-up subscription one handler per event type. UserCreated builds a new row keyed by the
 * aggregate id. Activation, deactivation and name changes load that row, stamp it with the event's
 * version and upsert it. UserDeleted removes the row. Every handler except the one for UserCreated
 * expects the row to exist already.
 */
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Aggregate;
using SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Events;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.UserContext.Queries.Users;

[ComVisible(false)]
public class UserListReadModelBuilder : CatchupReadModelBuilderBase
{
    private readonly IReadModelReader<User> _reader;
    private readonly IReadModelWriter<User> _writer;

    public UserListReadModelBuilder(
        ILogger<UserListReadModelBuilder> logger,
        IReadModelWriter<User> writer,
        IReadModelReader<User> reader,
        ICatchupSubscriptionHandler subscription,
        IAggregatePositionRepository<UserListReadModelBuilder> position,
        IMediator mediator) : base(subscription, logger, mediator)
    {
        _writer = writer;
        _reader = reader;

        // Register ties the builder to UserAggregate and its stored position before the event
        // handlers are added.
        Register(position, new ProjectionSettings(typeof(UserAggregate), typeof(UserListReadModelBuilder)));
        subscription.RegisterEventHandler<UserCreated>(HandleAsync);
        subscription.RegisterEventHandler<UserActivated>(HandleAsync);
        subscription.RegisterEventHandler<UserDeactivated>(HandleAsync);
        subscription.RegisterEventHandler<UserNameChanged>(HandleAsync);
        subscription.RegisterEventHandler<UserDeleted>(HandleAsync);
    }
    

    public Task HandleAsync(UserCreated @event)
    {
        var user = new User(@event.AggregateId, @event.VersionNumber)
        {
            FirstName = @event.FirstName,
            LastName = @event.LastName,
            LoginName = @event.LoginName,
            IsActive = @event.IsActive,
        };
        return _writer.UpsertAsync(user);
    }

    public Task HandleAsync(UserActivated @event)
    {
        // Single throws when no row or more than one row has this id, so an event for a user whose
        // UserCreated was never projected fails here.
        var user = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // The row takes the event's version number, so it records the last event applied to it.
        user.VersionNumber = @event.VersionNumber;
        user.IsActive = true;
        return _writer.UpsertAsync(user);
    }

    public Task HandleAsync(UserDeactivated @event)
    {
        var user = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        user.VersionNumber = @event.VersionNumber;
        user.IsActive = false;
        return _writer.UpsertAsync(user);
    }

    public Task HandleAsync(UserNameChanged @event)
    {
        var user = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        user.VersionNumber = @event.VersionNumber;
        user.FirstName = @event.FirstName;
        user.LastName = @event.LastName;
        return _writer.UpsertAsync(user);
    }

    /// <summary>
    /// Deletion checks no version and removes whatever single row has the aggregate id.
    /// </summary>
    public Task HandleAsync(UserDeleted @event)
    {
        var user = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        return _writer.DeleteAsync(user);
    }
}
