/*
 * Event with no fields beyond EventBase, marking an electrolyte as deleted.
 */
namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrolytes.Events
{
    using SollaRix.Server.Contract.Infrastructure;
    using SollaRix.Server.Contract.Infrastructure.Commands;

    public class ElectrolyteDeleted : EventBase
    {
    }
}
