/*
 * Event for an insulation sleeve's deletion, with no fields beyond EventBase.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.InsulationSleeves.Events;

public class InsulationSleeveDeleted : EventBase
{
    
}
