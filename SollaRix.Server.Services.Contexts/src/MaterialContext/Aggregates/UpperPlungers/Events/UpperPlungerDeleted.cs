/*
 * Marks an upper plunger as deleted and carries no data beyond EventBase.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.UpperPlungers.Events;

public class UpperPlungerDeleted : EventBase
{
    public UpperPlungerDeleted()
    {
        
    }
}
