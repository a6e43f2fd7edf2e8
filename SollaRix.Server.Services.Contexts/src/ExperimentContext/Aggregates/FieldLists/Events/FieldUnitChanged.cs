/*
 * Event carrying a field's id and its new unit, which may be null.
 */
using SollaRix.Server.Contract.Infrastructure;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Events
{
    public class FieldUnitChanged : EventBase
    {
        public Guid FieldId { get; set; }

        public string? Unit { get; set; }
    }
}
