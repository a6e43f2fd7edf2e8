/*
 * Event deriving from EventBase that carries the new Name.
 */
using SollaRix.Server.Contract.Infrastructure;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Events;

public class ScriptRenamed : EventBase
{
    public string Name { get; set; }
}
