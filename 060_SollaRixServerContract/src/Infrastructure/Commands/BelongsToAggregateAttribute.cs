using System;

namespace SollaRix.Server.Contract.Infrastructure.Commands;

/// <summary>
/// Marks a command class with the aggregate type it targets.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class BelongsToAggregateAttribute: Attribute
{
    public BelongsToAggregateAttribute(Type aggregateType, bool createNewInstanceOfAggregate=false)
    {
        AggregateType = aggregateType;
        CreateNewInstanceOfAggregate = createNewInstanceOfAggregate;
    }

    public Type AggregateType { get; }
    /// <summary>
    /// When true, events built by ToEvent from the command get version -1, marking a new aggregate.
    /// </summary>
    public bool CreateNewInstanceOfAggregate { get; }
}
