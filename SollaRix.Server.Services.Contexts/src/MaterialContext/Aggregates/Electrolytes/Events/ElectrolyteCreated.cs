/*
 * Event holding a created electrolyte's matchcode, description and picture string, the same three
 * values that CreateElectrolyte carries, on top of EventBase.
 */
namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrolytes.Events
{
    using SollaRix.Server.Contract.Infrastructure;
    using SollaRix.Server.Contract.Infrastructure.Commands;
    using System.Security.Cryptography.X509Certificates;

    public class ElectrolyteCreated : EventBase
    {
        public string Matchcode { get; set; }
        public string Description { get; set; }
        public string Base64Picture { get; set; }
    }
}
