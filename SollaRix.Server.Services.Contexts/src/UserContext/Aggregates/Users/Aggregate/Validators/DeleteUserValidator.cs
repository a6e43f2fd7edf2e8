/*
 * Validator for DeleteUser that adds no rules; the using alias binds DeleteUser to the command
 * type in the Commands namespace.
 */
using System.Runtime.InteropServices;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Commands;
using DeleteUser = SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Commands.DeleteUser;

namespace SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Aggregate.Validators;

[ComVisible(false)]
public class DeleteUserValidator
	: CommandValidator<DeleteUser>
{
	public DeleteUserValidator()
	{
	}
}
