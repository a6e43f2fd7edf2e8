/*
 * Command carrying a new matchcode, description and picture string for an existing electrolyte.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrolytes.Commands
{
    using SollaRix.Server.Contract.Infrastructure;
    using SollaRix.Server.Contract.Infrastructure.Commands;
    using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrolytes.Aggreagte;

    /// <summary>
    /// The attribute omits the second argument that CreateElectrolyte passes as true.
    /// </summary>
    [BelongsToAggregate(typeof(ElectrolyteAggregate))]
    public class ChangeElectrolyte : CommandBase, IChangeMatchcodeAndDescription
    {
        public string Base64Picture { get; set; }
        public string Matchcode { get; set; }
        public string Description { get; set; }
    }
}
