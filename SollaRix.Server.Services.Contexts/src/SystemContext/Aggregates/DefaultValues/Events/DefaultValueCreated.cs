/*
 * Event holding the name and value copied from a CreateDefaultValue command.
 */
using SollaRix.Server.Services.Contexts.SystemContext.Queries.DefaultValues;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.DefaultValues.Events;
public class DefaultValueCreated : EventBase
{
    public string? Name { get; set; }
    public IDefaultValue? Value { get; set; }
}
