/*
 * Shared name rules for any IChangeUserNameCommand. An over-long name is an error, while an empty
 * name is only a warning.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Aggregate.Validators;

public class UserNameValidator<T>
		: ValidatorBase<T>
		where T : IChangeUserNameCommand
{
	public UserNameValidator()
	{
		// A 101-character FirstName fails with code Name-3; a null value is not checked by the
		// length rule.
		RuleFor(item => item.FirstName)
			.MaximumLength(100)
			.WithSeverity(Severity.Error)
			.WithErrorCode($"{Name}-3");

		// An empty FirstName reports a warning with code Name-4 rather than an error.
		RuleFor(item => item.FirstName)
			.NotEmpty()
			.WithSeverity(Severity.Warning)
			.WithErrorCode($"{Name}-4");

		RuleFor(item => item.LastName)
			.MaximumLength(100)
			.WithSeverity(Severity.Error)
			.WithErrorCode($"{Name}-5");

		RuleFor(item => item.LastName)
			.NotEmpty()
			.WithSeverity(Severity.Warning)
			.WithErrorCode($"{Name}-6");
	}
}
