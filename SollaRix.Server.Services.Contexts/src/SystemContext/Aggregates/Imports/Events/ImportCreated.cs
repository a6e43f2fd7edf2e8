/*
 * Event type with no fields beyond those EventBase supplies.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Events
{
    public class ImportCreated : EventBase
    { }
}
