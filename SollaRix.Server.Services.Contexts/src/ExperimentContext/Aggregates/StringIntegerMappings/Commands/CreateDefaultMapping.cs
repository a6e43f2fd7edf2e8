using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StringIntegerMappings.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StringIntegerMappings.Aggregate.Validators;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StringIntegerMappings.Commands;

/// <summary>
///     Create a default mapping object in a specific field
/// </summary>
[BelongsToAggregate(typeof(StringIntegerMappingAggregate), false)]
public class CreateDefaultMapping : CommandBase, IFieldName, IStringValue, IIntegerValue
{
    /// <summary>
    ///     Name of the Field.
    /// </summary>
    public string FieldName { get; set; }

    /// <summary>
    ///     String value of the element.
    /// </summary>
    public string StringValue { get; set; }

    /// <summary>
    ///     Integer value of the element.
    /// </summary>
    public int IntegerValue { get; set; }
}
