using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StringIntegerMappings.Events;

/// <summary>
/// Records one default text-to-number pair for a field; hydrating it changes no aggregate state.
/// </summary>
public class DefaultMappingCreated : EventBase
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
