using SollaRix.Server.Contract.Infrastructure;


namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.MaterialTypes.Events
{
    /// <summary>
    /// MaterialTypeDeleted
    /// </summary>
    public class MaterialTypeDeleted : EventBase
    {
    }
}
