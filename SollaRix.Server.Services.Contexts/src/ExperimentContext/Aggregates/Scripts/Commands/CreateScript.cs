/*
 * Command for the script aggregate whose BelongsToAggregate attribute passes an extra true
 * argument, unlike its sibling commands; carries name, description and script type.
 */
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Commands;

[BelongsToAggregate(typeof(Aggregate.ScriptAggregate), true)]
public class CreateScript : CommandBase, IScriptName, IScriptDescription
{
    public string Description { get; set; }
    public string Name { get; set; }
    public ScriptTypeEnum ScriptType { get; set; }
}
