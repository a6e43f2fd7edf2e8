/*
 * Command carrying the matchcode, description and picture string for a new electrolyte; its
 * attribute passes true, which the change and delete commands leave out.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrolytes.Aggreagte;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrolytes.Commands
{
    [BelongsToAggregate(typeof(ElectrolyteAggregate), true)]
    public class CreateElectrolyte : CommandBase, IChangeMatchcodeAndDescription
    {
        public string Base64Picture { get; set; }
        public string Matchcode { get; set; }
        public string Description { get; set; }
    }
}
