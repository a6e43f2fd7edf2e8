/*
 * Event carrying a field id with a new string value and integer value; its shape matches
 * StringFieldMapperAdded.
 */
using SollaRix.Server.Contract.Infrastructure;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Events
{
    public class StringFieldMapperChanged : EventBase
    {
        public Guid FieldId { get; set; }

        public string? StringValue { get; set; }

        public int IntegerValue { get; set; }
    }
}
