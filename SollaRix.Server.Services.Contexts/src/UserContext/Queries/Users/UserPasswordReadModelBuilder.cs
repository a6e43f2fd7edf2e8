/*
 * Keeps UserPasswords rows in step with the user aggregate's events, one row per user holding the
 * login name, password hash and salt. The builder registers its own position store for
 * UserAggregate and handles creation, password changes and deletion. Name and activation events
 * are not registered, so these rows carry only credentials.
 */
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Aggregate;
using SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Commands;
using SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Events;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.UserContext.Queries.Users;
using System.Runtime.InteropServices;

[ComVisible(false)]
public class UserPasswordReadModelBuilder : CatchupReadModelBuilderBase
{
    private readonly IReadModelReader<UserPasswords> _reader;
    private readonly IReadModelWriter<UserPasswords> _writer;

    public UserPasswordReadModelBuilder(
        ILogger<UserPasswordReadModelBuilder> logger,
        IReadModelWriter<UserPasswords> writer,
        IReadModelReader<UserPasswords> reader,
        IHandleCommand<CreateUser> createUserHandler,
        ICatchupSubscriptionHandler subscription, 
        IAggregatePositionRepository<UserPasswordReadModelBuilder> userAggregatePosition,
        IMediator mediator) : base(subscription, logger, mediator)
    {
        // ReadmodelStateResponder starts waiting read models batch by batch from the lowest
        // priority upward, so 1000 puts this builder after any waiting read model with a lower
        // priority.
        RestorePriority = 1000;
        _writer = writer;
        _reader = reader;
        
        Register(userAggregatePosition, new ProjectionSettings(typeof(UserAggregate), typeof(UserPasswordReadModelBuilder)));
        subscription.RegisterEventHandler<UserCreated>(HandleAsync);
        
        subscription.RegisterEventHandler<PasswordChanged>(HandleAsync);
        subscription.RegisterEventHandler<UserDeleted>(HandleAsync);
    }
    

    private Task HandleAsync(UserCreated @event)
    {
        return _writer.UpsertAsync(new UserPasswords(@event.AggregateId,@event.VersionNumber)
        {
            PasswordHash = @event.PasswordHash,
            Salt = @event.Salt,
            LoginName = @event.LoginName
        });
    }

    private Task HandleAsync(PasswordChanged @event)
    {
        // Single throws when no row or several rows match, so a password change needs the user's
        // UserCreated to have been projected first.
        var user = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        user.PasswordHash = @event.PasswordHash;
        user.Salt = @event.Salt;
        return _writer.UpsertAsync(user);
    }

    private Task HandleAsync(UserDeleted @event)
    {
        // As with a password change, the row must already exist, or Single throws before the
        // delete.
        var user = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        return _writer.DeleteAsync(user);
    }
}
