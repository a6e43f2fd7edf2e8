/*
 * Gathers the data for a new composer in one cell group and hands it to
 * ExperimentDefinitionAggregate as a single command. The data is a name, a description, two status
 * flags, a script id and type, and two graph column ids. It implements four id interfaces and has
 * no logic.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;

[BelongsToAggregate(typeof(ExperimentDefinitionAggregate), exposeAsEndpoint: false)]
public class ExperimentAddComposer : CommandBase,
                                        IComposerId,
                                        ICellGroupId,
                                        IScriptId,
                                        IGraphColumnId
{
    public string ComposerName { get; set; }

    public string ComposerDescription { get; set; }

    /// <summary>
    /// This flag and IsProgressPossible below have no initializers. A command built with only the
    /// ids and names set therefore carries false for both.
    /// </summary>
    public bool IsComposerComplete { get; set; }

    public bool IsProgressPossible { get; set; }

    public Guid CellGroupId { get; set; }

    public Guid ComposerId { get; set; }
    public Guid GraphColumnId { get; set; }

    public Guid ScriptId { get; set; }
    /// <summary>
    /// Sits beside GraphColumnId but is not tied to any interface this class declares.
    /// </summary>
    public Guid GraphColumnTemplateId { get; set; }

    /// <summary>
    /// ScriptTypeEnum comes from the Aggregate namespace. If the sender does not set it, the enum's
    /// zero value is sent.
    /// </summary>
    public ScriptTypeEnum ScriptType { get; set; }
}
