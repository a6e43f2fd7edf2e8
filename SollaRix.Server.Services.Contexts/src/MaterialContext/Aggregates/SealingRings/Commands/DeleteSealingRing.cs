/*
 * Command asking for removal of a sealing ring aggregate; it carries no fields of its own beyond
 * CommandBase.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.SealingRings.Aggregate;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.SealingRings.Commands
{
    [BelongsToAggregate(typeof(SealingRingAggregate), isNewAggregate: false)]
    public class DeleteSealingRing: CommandBase
    {
        
    }
}
