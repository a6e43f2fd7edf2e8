/*
 * Event recording a sealing ring's new matchcode, description and picture after a change.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.SealingRings.Events
{
    public class SealingRingChanged: EventBase
    {
        public string Matchcode { get; set; }
        public string Description { get; set; }
        public string Base64Picture { get; set; }  
    }
}
