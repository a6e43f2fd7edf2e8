/*
 * Event carrying a new script's name, description and type, plus an IsComposerScript flag that the
 * CreateScript command does not carry.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script;
using SollaRix.Server.Contract.Infrastructure;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Events;
public class ScriptCreated : EventBase
{

    public string Name { get; set; }
    public bool IsComposerScript { get; set; }
    public string Description { get; set; }
    public ScriptTypeEnum ScriptType { get; set; }
}
