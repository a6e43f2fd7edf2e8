/*
 * Event carrying a field's id and its new name, which may be null.
 */
using SollaRix.Server.Contract.Infrastructure;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Events
{
    public class FieldRenamed : EventBase
    {
        public Guid FieldId { get; set; }

        public string? Name { get; set; }
    }
}
