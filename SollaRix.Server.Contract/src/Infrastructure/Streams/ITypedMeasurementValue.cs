/*
 * Measurement value with a typed Value, filled from string input by AddValue.
 */
using SollaRix.Server.Contract.Infrastructure.Streams.Events;

namespace SollaRix.Server.Contract.Infrastructure.Streams;

public interface ITypedMeasurementValue<T>: IMeasurementValue
{
	T Value
	{
		get; 
	}

	void AddValue(string value);
}
