/*
 * Gives aggregate events a shared read-write LimitId Guid, readable through this one type.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events;

public interface ILimitId : IAggregateEvent
{
    Guid LimitId { get; set; }
}
