/*
 * Event carrying a field's id and its new FieldType; the property is named Type here, but
 * FieldType on FieldCreated.
 */
using SollaRix.Server.Contract.Notification.Graph;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Events
{
    public class FieldValueTypeChanged : EventBase
    {
        public Guid FieldId { get; set; }

        public FieldType Type { get; set; }
    }
}
