/*
 * Validator for DeactivateUser that adds no rules, leaving only what CommandValidator defines.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Commands;

namespace SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Aggregate.Validators;

public class DeactivateUserValidator
	: CommandValidator<DeactivateUser>
{
	public DeactivateUserValidator()
	{
	}
}
