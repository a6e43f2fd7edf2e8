using SollaRix.Server.Contract.Notification.Graph;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Events
{
    /// <summary>
    /// Changes the stored value type of one field.
    /// </summary>
    public class FieldValueTypeChanged : EventBase
    {
        public Guid FieldId { get; set; }

        public FieldType Type { get; set; }
    }
}
