using SollaRix.Server.Contract.Infrastructure.Streams.Events;

namespace SollaRix.Server.Contract.Infrastructure.Streams;

/// <summary>
/// Bearbeitet ein Datenreihe Kommando
/// </summary>
/// <typeparam name="T"></typeparam>
public interface IHandleStream<in T> where T: StreamBase
{
	/// <summary>
	/// Handles one piece of stream data and returns a StreamResult.
	/// </summary>
	Task<StreamResult> HandleAsync(T data);
}
