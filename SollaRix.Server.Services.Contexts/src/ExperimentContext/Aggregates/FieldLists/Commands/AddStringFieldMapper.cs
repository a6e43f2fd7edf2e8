/*
 * Command for the field list aggregate that pairs one field id with a string value and an integer
 * value; StringFieldMapperAdded and StringFieldMapperChanged carry the same three properties.
 */
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands;

[BelongsToAggregate(typeof(FieldListAggregate), false)]
public class AddStringFieldMapper : CommandBase, IFieldId
{
    public Guid FieldId { get; set; }
    public string? StringValue { get; set; }
    public int IntegerValue { get; set; }
}
