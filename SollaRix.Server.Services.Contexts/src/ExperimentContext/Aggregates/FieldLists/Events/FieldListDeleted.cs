/*
 * Event with no payload beyond EventBase, recording the list's deletion.
 */
using SollaRix.Server.Contract.Infrastructure;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Events
{
    public class FieldListDeleted : EventBase
    {
    }
}
