/*
 * Measurement value of some ValueType; JsonMeasurementValueConverter handles its JSON, since an
 * interface cannot be constructed directly.
 */
using SollaRix.Server.Contract.Infrastructure.Streams.Events.Values;
using Newtonsoft.Json;

namespace SollaRix.Server.Contract.Infrastructure.Streams.Events;
  
[JsonConverter(typeof(JsonMeasurementValueConverter))]
public interface IMeasurementValue
{
	MeasurementValueType ValueType { get; }
}
