using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Events;

/// <summary>
/// Replaces the list type with the new value.
/// </summary>
public class FieldListTypeChanged : EventBase
{
    public FieldListTypeEnum FieldListType { get; set; }
}
