/*
 * Command carrying the matchcode, description and picture for a new sealing ring aggregate.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.SealingRings.Aggregate;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.SealingRings.Commands
{
    /// <summary>
    /// Flagged as a new aggregate, unlike the change and delete commands that target the same
    /// aggregate type.
    /// </summary>
    [BelongsToAggregate(typeof(SealingRingAggregate), isNewAggregate: true)]
    public class CreateSealingRing : CommandBase, IChangeMatchcodeAndDescription
    {
        public string Base64Picture { get; set; }  
        public string Matchcode { get; set; }
        public string Description { get; set; }
    }
}
