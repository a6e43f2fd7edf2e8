/*
 * Event carrying the new list type; unlike the ChangeFieldListType command, it cannot be null.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Events;

public class FieldListTypeChanged : EventBase
{
    public FieldListTypeEnum FieldListType { get; set; }
}
