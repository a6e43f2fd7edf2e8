/*
 * Event recording one imported object by its Name, together with its Version string.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Events
{
    public class ObjectImported : EventBase
    {
        public string Name { get; set; }
        public string Version { get; set; }
    }
}
