using System;

namespace SollaRix.Server.Contract.Infrastructure.Commands;

/// <summary>
/// Marks a command class with the aggregate type it targets. The commands name the arguments in
/// several ways (type/ofType for the aggregate; isCreationCommand, isCreateCommand,
/// isCreatingInstance, isNewAggregate, creating for a creating command); all of them land here.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class BelongsToAggregateAttribute: Attribute
{
    public BelongsToAggregateAttribute(Type? aggregateType = null, bool createNewInstanceOfAggregate = false,
        Type? type = null, Type? ofType = null,
        bool isCreationCommand = false, bool isCreateCommand = false, bool isCreatingInstance = false,
        bool isNewAggregate = false, bool creating = false, bool createIfNotFound = false,
        bool exposeAsEndpoint = true, bool isFromExternalApplication = false)
    {
        AggregateType = aggregateType ?? type ?? ofType
            ?? throw new ArgumentNullException(nameof(aggregateType));
        CreateNewInstanceOfAggregate = createNewInstanceOfAggregate || isCreationCommand || isCreateCommand
                                       || isCreatingInstance || isNewAggregate || creating;
        CreateIfNotFound = createIfNotFound;
        ExposeAsEndpoint = exposeAsEndpoint;
        IsFromExternalApplication = isFromExternalApplication;
    }

    public Type AggregateType { get; }
    /// <summary>
    /// When true, events built by ToEvent from the command get version -1, marking a new aggregate.
    /// </summary>
    public bool CreateNewInstanceOfAggregate { get; }

    /// <summary>
    /// The command reaches the aggregate's creating constructor when no events exist for it yet.
    /// </summary>
    public bool CreateIfNotFound { get; }

    public bool ExposeAsEndpoint { get; }

    public bool IsFromExternalApplication { get; }
}
