/*
 * Validator for DeleteInsulationSleeve commands that declares no rules of its own and relies on
 * whatever CommandValidator defines.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.InsulationSleeves.Commands;
using System.Runtime.InteropServices;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.InsulationSleeves.Aggregate.Validators
{
    [ComVisible(false)]
    public class DeleteInsulationSleeveValidator : CommandValidator<DeleteInsulationSleeve>
    {
    }
}
