/*
 * Command carrying a script configuration for a composer: configuration text, a custom script
 * body, the script type, a progress flag, and the experiment and cell group ids.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;

[BelongsToAggregate(typeof(ComposerAggregate))]
public class CreateScriptConfiguration : CommandBase
{
    public string ScriptConfiguration { get; init; }
    /// <summary>
    /// The body is held as an array of 16-bit ushort values, not a string; like every property here
    /// it is init-only.
    /// </summary>
    public ushort[] CustomScriptBody { get; init; }
    public ScriptTypeEnum ScriptType { get; init; }
    public bool IsProgressPossible { get; init; }
    public bool IsExperimentComposer { get; init; }
    public Guid ExperimentId { get; init; }
    public Guid CellGroupId { get; init; }
}
