namespace SollaRix.Server.Contract.Infrastructure.Streams.Events;

/// <summary>
/// Ereignis für eine Datenreihe
/// </summary>
public interface IStreamEvent : IEvent
{
	/// <summary>
	/// Ties each event to the data stream it belongs to.
	/// </summary>
	Guid StreamId { get; set; }
}
