/*
 * Declares a validator for DeleteLowerPlunger that adds no rules of its own, so delete commands
 * are checked only by what its base CommandValidator defines.
 */
using System.Runtime.InteropServices;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.LowerPlungers.Commands;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.LowerPlungers.Aggregate.Validators
{
    [ComVisible(false)]
    public class DeleteLowerPlungerValidator : CommandValidator<DeleteLowerPlunger>
    {
    }
}
