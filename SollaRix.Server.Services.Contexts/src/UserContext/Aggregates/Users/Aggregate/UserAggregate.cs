/*
 * Event-sourced user aggregate: commands are checked against a snapshot holding the login name and
 * active flag, and accepted commands become events. A private constructor creates the snapshot and
 * registers the processors and hydrators. One public constructor rebuilds state by replaying
 * stored events, and the other builds a new user from CreateUser. Rejections are recorded as
 * validation failures rather than thrown.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Commands;
using SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Events;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Aggregate;

public class UserAggregate
	: AggregateBase
{
	private UserSnapshot _snapShot;

	/// <summary>
	/// Both public constructors chain here, so the handlers are registered before any event is
	/// replayed or added.
	/// </summary>
	private UserAggregate(ILogger logger)
			: base(logger)
	{
		_snapShot = CreateSnapshot<UserSnapshot>();

		RegisterProcessor<DeactivateUser>(Process);
		RegisterProcessor<ActivateUser>(Process);
		RegisterProcessor<ChangeUserName>(Process);
		RegisterProcessor<DeleteUser>(Process);
		RegisterProcessor<ChangePassword>(Process);

		RegisterHydrator<UserActivated>(Hydrate);
		RegisterHydrator<UserCreated>(Hydrate);
		RegisterHydrator<UserDeactivated>(Hydrate);
		RegisterHydrator<UserDeleted>(Hydrate);
	}

	public UserAggregate(IEnumerable<IAggregateEvent> events, ILogger logger)
		: this(logger)
	{
		HydrateWith(events);
	}

	public UserAggregate(CreateUser command, ILogger logger)
		: this(logger)
	{
		AddCommandValidations(command);

		// An invalid command leaves the aggregate with no UserCreated event.
		if (!IsValid) return;

		// The "N" format gives 32 hex digits with no hyphens; this salt is stored in the event
		// next to the hash.
		var salt = $"{Guid.NewGuid():N}";

		var created = ToEvent<UserCreated>(command);

		created.FirstName = command.FirstName;
		created.LastName = command.LastName;
		created.PasswordHash = command.Password.GetSaltedHash(salt);
		created.Salt = salt;
		created.IsActive = true;
        created.LoginName = command.LoginName;

		AddEvent(created);
	}

	public override ISnapshot Snapshot
	{
		get { return _snapShot; }
		// The cast means assigning any other snapshot type throws InvalidCastException.
		protected set { _snapShot = (UserSnapshot)value; }
	}

	private void Process(Commands.DeactivateUser command)
	{
		if (!_snapShot.IsActive)
		{
			// The error code becomes "DeactivateUser-2", and the early return adds no event, so
			// the state stays as it was.
			var error = new ValidationFailure(nameof(_snapShot.IsActive), "Can not deactivate a deactivated User")
			{ ErrorCode = $"{typeof(Commands.DeactivateUser).Name}-{2}" };

			AddValidationFailure(error);

			return;
		}

		AddEvent(ToEvent<UserDeactivated>(command));
	}

	private void Process(ActivateUser command)
	{
		if (_snapShot.IsActive)
		{
			var error = new ValidationFailure(nameof(_snapShot.IsActive), "Can not activate an activated User")
			{ ErrorCode = $"{typeof(ActivateUser).Name}-{2}" };

			AddValidationFailure(error);

			return;
		}

		AddEvent(ToEvent<UserActivated>(command));
	}

	/// <summary>
	/// No snapshot check is made, so every name change is emitted as an event.
	/// </summary>
	private void Process(ChangeUserName command)
	{
		var changeFirstNameEvent = ToEvent<UserNameChanged>(command);

		changeFirstNameEvent.FirstName = command.FirstName;
		changeFirstNameEvent.LastName = command.LastName;

		AddEvent(changeFirstNameEvent);
	}

	private void Process(Commands.DeleteUser command)
	{
		// The comparison is ordinal and case-sensitive: only exactly "admin" is refused, while
		// "Admin" passes.
		if (_snapShot.LoginName == "admin")
		{
			var error = new ValidationFailure(nameof(_snapShot.LoginName), "Can not delete User Admin")
			{ ErrorCode = $"{typeof(Commands.DeleteUser).Name}-{2}" };

			AddValidationFailure(error);

			return;
		}

		AddEvent(ToEvent<UserDeleted>(command));
	}

	private void Process(ChangePassword command)
	{
		// Each password change gets a fresh salt, stored in the event with the hash.
		var salt = $"{Guid.NewGuid():N}";

		var changeFirstNameEvent = ToEvent<PasswordChanged>(command);

		changeFirstNameEvent.PasswordHash = command.Password.GetSaltedHash(salt);
		changeFirstNameEvent.Salt = salt;

		AddEvent(changeFirstNameEvent);
	}

	private void Hydrate(UserDeleted @event)
	{
		// Deletion sets the base's IsDeleted flag and leaves the snapshot untouched.
		IsDeleted = true;
	}

	private void Hydrate(UserDeactivated @event)
	{
		_snapShot.IsActive = false;
	}

	private void Hydrate(UserActivated @event)
	{
		_snapShot.IsActive = true;
	}

	private void Hydrate(UserCreated @event)
	{
		// Replaying creation fills the fields that the deactivate, activate and delete checks
		// read.
		_snapShot.LoginName = @event.LoginName;

		_snapShot.IsActive = true;
	}
}
