/*
 * Validates CreateUser by combining the shared password and name rules with one rule of its own
 * for the login name.
 */
using System.Runtime.InteropServices;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Aggregate.Validators;

[ComVisible(false)]
public class CreateUserValidator
	: CommandValidator<CreateUser>
{
	public CreateUserValidator()
	{
		Include(new PasswordValidator<CreateUser>());
		Include(new UserNameValidator<CreateUser>());

		// A null value fails NotNull, "" fails NotEmpty and "ab" fails Length(3, 100); the error
		// code is the validator's Name followed by "-1".
		RuleFor(item => item.LoginName)
			.NotNull()
			.NotEmpty()
			.Length(3, 100)
			.WithErrorCode($"{Name}-1")
			.WithSeverity(Severity.Error);
	}


}
