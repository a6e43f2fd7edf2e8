/*
 * Command carrying a new matchcode, description and picture for an existing sealing ring, under
 * the same matchcode-and-description interface as the create command.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.SealingRings.Aggregate;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.SealingRings.Commands
{
    /// <summary>
    /// The payload matches the create command; only the isNewAggregate flag differs, set to false
    /// here.
    /// </summary>
    [BelongsToAggregate(typeof(SealingRingAggregate), isNewAggregate: false)]
    public class ChangeSealingRing: CommandBase, IChangeMatchcodeAndDescription
    {
        public string Base64Picture { get; set; }  
        public string Matchcode { get; set; }
        public string Description { get; set; }
    }
}
