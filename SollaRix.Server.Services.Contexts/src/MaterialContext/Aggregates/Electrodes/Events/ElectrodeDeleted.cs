/*
 * Event marking an electrode as deleted, adding no fields to EventBase.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrodes.Events;

public class ElectrodeDeleted : EventBase
{
}
