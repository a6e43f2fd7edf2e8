/*
 * Event recording a new field with its id, name, unit and FieldType; name and unit may be null.
 */
using SollaRix.Server.Contract.Notification.Graph;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Events
{
    public class FieldCreated : EventBase
    {
        public Guid FieldId { get; set; }

        public string? Name { get; set; }

        public string? Unit { get; set; }

        public FieldType FieldType { get; set; }
    }
}
