/*
 * Event carrying the field list's new name, which may be null.
 */
using SollaRix.Server.Contract.Infrastructure;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Events
{
    public class FieldListRenamed : EventBase
    {
        public string? Name { get; set; }
    }
}
