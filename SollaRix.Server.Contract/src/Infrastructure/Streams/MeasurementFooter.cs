/*
 * Stream event marking the end of a measurement; it adds nothing to StreamBase.
 */
using SollaRix.Server.Contract.Infrastructure.Streams.Events;

namespace SollaRix.Server.Contract.Infrastructure.Streams;

public class MeasurementFooter : StreamBase
{
}
