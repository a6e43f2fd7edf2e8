/*
 * EventBase subclass that declares no properties of its own.
 */
using SollaRix.Server.Contract.Infrastructure;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Events;

public class ScriptDeleted : EventBase
{

}
