/*
 * Event with the same three properties as the AddStringFieldMapper command: field id, string value
 * and integer value.
 */
using SollaRix.Server.Contract.Infrastructure;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Events;

public class StringFieldMapperAdded : EventBase
{
    public Guid FieldId { get; set; }

    public string? StringValue { get; set; }

    public int IntegerValue { get; set; }
}
