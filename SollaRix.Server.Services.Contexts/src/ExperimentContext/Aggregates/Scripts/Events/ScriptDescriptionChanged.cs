/*
 * Event deriving from EventBase that carries the new Description string.
 */
using SollaRix.Server.Contract.Infrastructure;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Events;

public class ScriptDescriptionChanged : EventBase
{
    public string Description { get; set; }
}
