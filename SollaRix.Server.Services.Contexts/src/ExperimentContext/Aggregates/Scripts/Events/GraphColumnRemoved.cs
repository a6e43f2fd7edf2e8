/*
 * Event deriving from EventBase that carries a single GraphColumnId Guid.
 */
using System;

using SollaRix.Server.Contract.Infrastructure;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Events;

public class GraphColumnRemoved : EventBase
{
    public Guid GraphColumnId { get; set; }
}
