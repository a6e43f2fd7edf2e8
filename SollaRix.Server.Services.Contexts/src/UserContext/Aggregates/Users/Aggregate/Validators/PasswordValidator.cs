/*
 * Shared password rules for any command implementing IChangePasswordCommand, included by both the
 * create and change-password validators.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Aggregate.Validators;

public class PasswordValidator<T>
		: ValidatorBase<T>
		where T : IChangePasswordCommand
{
	public PasswordValidator()
	{
		// A password of 7 characters fails, and 8 through 100 characters pass.
		RuleFor(item => item.Password)
			.NotNull()
			.NotEmpty()
			.Length(8, 100)
			.WithErrorCode($"{Name}-2")
			.WithSeverity(Severity.Error);
	}
}
