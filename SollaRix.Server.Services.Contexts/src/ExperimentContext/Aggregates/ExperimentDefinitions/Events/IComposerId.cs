/*
 * Exposes a read-write ComposerId Guid on aggregate events implementing this interface.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events;

public interface IComposerId : IAggregateEvent
{
    Guid ComposerId { get; set; }
}
