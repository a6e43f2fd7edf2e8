/*
 * Event recording that the field with the given id was removed.
 */
using SollaRix.Server.Contract.Infrastructure;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Events
{
    public class FieldDeleted : EventBase
    {
        public Guid FieldId { get; set; }
    }
}
