/*
 * Validates ChangeUserName by reusing the shared name rules, so its limits and warnings match
 * those checked when a user is created.
 */
using System.Runtime.InteropServices;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Aggregate.Validators;

[ComVisible(false)]
public class ChangeUserNameValidator
	: CommandValidator<ChangeUserName>
{
	public ChangeUserNameValidator()
	{
		Include(new UserNameValidator<ChangeUserName>());
	}
}
