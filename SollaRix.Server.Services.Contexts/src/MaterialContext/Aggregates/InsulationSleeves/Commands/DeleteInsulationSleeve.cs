/*
 * Requests deletion of an insulation sleeve aggregate, with no fields of its own beyond what
 * CommandBase provides.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.InsulationSleeves.Aggregate;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.InsulationSleeves.Commands;

[BelongsToAggregate(typeof(InsulationSleeveAggregate), false)]
public class DeleteInsulationSleeve : CommandBase
{
    
}
