using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Events;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.InsulationSleeves.Events;

/// <summary>
/// Needs no fields; the deleted sleeve is identified by the event base.
/// </summary>
public class InsulationSleeveDeleted : EventBase
{
    
}
