/*
 * A single shared validation context with no data, for validators that need no extra context.
 */
using SollaRix.Server.Utils.Server.Validation;

namespace SollaRix.Server.Commands.Validations;

public class EmptyValidationContext : IValidationContext
{
	public static EmptyValidationContext Instance { get; } = new EmptyValidationContext();
}
