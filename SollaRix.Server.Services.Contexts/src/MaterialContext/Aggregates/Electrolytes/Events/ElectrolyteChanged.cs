/*
 * Event holding an electrolyte's changed matchcode, description and picture string, the same three
 * values that ChangeElectrolyte carries, on top of EventBase.
 */
namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrolytes.Events
{
    using SollaRix.Server.Contract.Infrastructure;
    using SollaRix.Server.Contract.Infrastructure.Commands;
    using System.Security.Cryptography.X509Certificates;

    public class ElectrolyteChanged : EventBase
    {
        public string Matchcode { get; set; }
        public string Description { get; set; }
        public string Base64Picture { get; set; }
    }
}
