namespace SollaRix.Server.Contract.Infrastructure;

/// <summary>
/// Ereignis im Kontext des Systems
/// </summary>
public interface IEvent
{
	/// <summary>
	/// UID des Ereignisses
	/// </summary>
	Guid EventId

	{ get; set; }

	/// <summary>
	/// Zeitstempel der Registrierung, wird vom System gesetzt
	/// </summary>
	DateTimeOffset Created

	{ get; set; }
}
