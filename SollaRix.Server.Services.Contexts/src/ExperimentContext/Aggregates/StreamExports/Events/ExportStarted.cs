/*
 * Payload-free event type derived from EventBase; its class alone carries the meaning.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Events;

public class ExportStarted : EventBase
{
}
