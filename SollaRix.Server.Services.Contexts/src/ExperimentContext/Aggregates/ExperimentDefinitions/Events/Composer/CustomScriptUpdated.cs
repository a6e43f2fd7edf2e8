/*
 * Event recording a composer's new custom script body as an array of ushort values, with an
 * optional hash.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Composer
{
    public class CustomScriptUpdated : EventBase
    {
        public Guid CellGroupId { get; set; }
        public Guid ComposerId { get; set; }
        public ushort[] CustomScriptBody { get; set; }
        public string? CustomScriptHash { get; set; }
    }
}
