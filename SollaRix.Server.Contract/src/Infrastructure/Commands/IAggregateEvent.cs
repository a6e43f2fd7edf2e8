namespace SollaRix.Server.Contract.Infrastructure.Commands;

/// <summary>
/// Aggregat Ereignis
/// </summary>
public interface IAggregateEvent : IEvent, ICommunicationObject
{
	/// <summary>
	/// Abgleich zwischen Aggregat und Aggregat Ereignis durchzuführen.
	/// </summary>
	AggregateIdentification Identification
	{
		// Used to check that the event belongs to the aggregate it is applied to.
		get; set;
	}
}
