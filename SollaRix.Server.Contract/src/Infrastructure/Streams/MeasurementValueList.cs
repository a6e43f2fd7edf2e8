/*
 * Stream event carrying a batch of measurement values, a message count kept as text and a save
 * flag.
 */
using SollaRix.Server.Contract.Infrastructure.Streams.Events;

namespace SollaRix.Server.Contract.Infrastructure.Streams;

public class MeasurementValueList : StreamBase
{
    public string MsgCount { get; set; }

    public bool ShouldBeSaved { get; set; }
    public IList<IMeasurementValue> Values { get; set; } = new List<IMeasurementValue>();
}
