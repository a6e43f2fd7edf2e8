/*
 * Carries a custom script body and hash for one composer in one cell group to
 * ExperimentDefinitionAggregate. It implements IUpdateCustomScriptInternal beside the two id
 * interfaces. Both script values are init-only, while the ids stay settable.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;

[BelongsToAggregate(typeof(ExperimentDefinitionAggregate), exposeAsEndpoint: false)]
public class UpdateCustomScriptInternal : CommandBase,
                                        ICellGroupId,
                                        IComposerId,
                                        IUpdateCustomScriptInternal
{
    public Guid CellGroupId { get; set; }

    public Guid ComposerId { get; set; }

    /// <summary>
    /// An init-only array of ushort. Init fixes only the reference, so the caller can still change
    /// the array's elements after the command is built.
    /// </summary>
    public ushort[] CustomScriptBody { get; init; }
    /// <summary>
    /// Init-only like the body. The class does not check that the hash matches the body.
    /// </summary>
    public string CustomScriptHash { get; init; }
}
