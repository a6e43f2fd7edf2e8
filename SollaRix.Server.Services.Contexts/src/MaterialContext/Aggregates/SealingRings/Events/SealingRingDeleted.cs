/*
 * Event marking a sealing ring as deleted; it carries no fields.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.SealingRings.Events
{
    public class SealingRingDeleted: EventBase
    {
        
    }
}
