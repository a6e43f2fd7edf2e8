/*
 * Event carrying no payload beyond what EventBase provides.
 */
using SollaRix.Server.Contract.Infrastructure;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Events;

public class FieldListCompleted : EventBase
{
}
