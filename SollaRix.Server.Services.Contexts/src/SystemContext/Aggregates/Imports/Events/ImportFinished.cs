/*
 * Event carrying the Version string of a finished import.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Events
{
    public class ImportFinished : EventBase
    {
        public string Version { get; set; }
    }
}
