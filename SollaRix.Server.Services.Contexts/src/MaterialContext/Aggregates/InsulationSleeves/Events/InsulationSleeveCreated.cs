/*
 * Event holding the matchcode, description and picture string an insulation sleeve was created
 * with.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.InsulationSleeves.Events;

public class InsulationSleeveCreated : EventBase
{
    public string Matchcode { get; set; }
    public string Description { get; set; }
    public string Base64Picture { get; set; }
}
