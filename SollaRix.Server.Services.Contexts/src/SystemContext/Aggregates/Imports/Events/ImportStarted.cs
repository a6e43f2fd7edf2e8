/*
 * Event carrying the Version string of a started import.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Events
{
    public class ImportStarted : EventBase
    {
        public string Version { get; set; }
    }
}
