/*
 * Event recording the matchcode, description and picture a sealing ring was created with.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.SealingRings.Events
{
    public class SealingRingCreated: EventBase
    {
        public string Matchcode { get; set; }
        public string Description { get; set; }
        public string Base64Picture { get; set; }  
    }
}
