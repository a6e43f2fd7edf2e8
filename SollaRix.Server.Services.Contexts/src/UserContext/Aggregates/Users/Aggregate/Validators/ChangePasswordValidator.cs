/*
 * Validates ChangePassword by reusing the shared password rules, so its length limits match those
 * checked when a user is created.
 */
using System.Runtime.InteropServices;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Commands;
using FluentValidation;


namespace SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Aggregate.Validators;

[ComVisible(false)]
public class ChangePasswordValidator
		: CommandValidator<ChangePassword>
{
	public ChangePasswordValidator()
	{
		Include(new PasswordValidator<ChangePassword>());
	}
}
