/*
 * Command describing a field list: its name, list type, three boolean flags defaulting to false,
 * and any initial fields.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands;

/// <summary>
/// Unlike the other commands here, it passes true as the attribute's second argument.
/// </summary>
[BelongsToAggregateAttribute(typeof(FieldListAggregate), true)]
public class CreateFieldList: CommandBase, IFieldListName, IFieldListType
{
    public bool IsComposerRelated { get; set; }
    public bool CanPublishLiveVoltageCurrentData { get; set; }
    public bool CanPublishLiveConnectionMatrixData { get; set; }
    public string Name { get; set; } 
    public FieldListTypeEnum? FieldListType { get; set; }
    /// <summary>
    /// Starts as an empty list, so senders may omit it. Its items use the contract Field type, not
    /// FieldEntity.
    /// </summary>
    public List<Contract.Contexts.ExperimentContext.Aggregate.FieldList.Field> Fields { get; set; } = new List<Contract.Contexts.ExperimentContext.Aggregate.FieldList.Field>();
}
