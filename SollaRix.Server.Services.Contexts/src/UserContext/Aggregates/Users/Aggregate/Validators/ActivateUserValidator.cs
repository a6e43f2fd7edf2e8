/*
 * Validator for ActivateUser that adds no rules of its own, leaving only what CommandValidator
 * defines.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Commands;

namespace SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Aggregate.Validators;

public class ActivateUserValidator
	: CommandValidator<ActivateUser>
{
	public ActivateUserValidator()
	{
	}
}
