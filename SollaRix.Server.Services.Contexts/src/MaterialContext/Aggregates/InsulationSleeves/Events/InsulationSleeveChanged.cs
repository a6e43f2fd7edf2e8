/*
 * Event holding an insulation sleeve's matchcode, description and picture string after a change.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.InsulationSleeves.Events;

public class InsulationSleeveChanged : EventBase
{
    public string Matchcode { get; set; }
    public string Description { get; set; }
    public string Base64Picture { get; set; }
}
