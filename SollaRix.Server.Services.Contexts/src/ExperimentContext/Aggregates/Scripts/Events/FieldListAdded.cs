/*
 * Event deriving from EventBase that carries a single FileListId Guid.
 */
using System;

using SollaRix.Server.Contract.Infrastructure;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Events;

public class FieldListAdded : EventBase
{
    public Guid FileListId { get; set; }
}
