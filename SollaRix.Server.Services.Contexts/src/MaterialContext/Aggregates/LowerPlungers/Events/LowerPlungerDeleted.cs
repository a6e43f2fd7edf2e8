/*
 * Event with no data beyond EventBase, the counterpart of DeleteLowerPlunger.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.LowerPlungers.Events
{
    public class LowerPlungerDeleted : EventBase
    {
    }
}
