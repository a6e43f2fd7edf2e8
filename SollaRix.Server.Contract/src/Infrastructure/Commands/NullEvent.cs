namespace SollaRix.Server.Contract.Infrastructure.Commands;

/// <summary>
/// The event that stands for "no event": a converter that copies an aggregate's events (see
/// IAggregateRepository.CopyAsync) answers it for an event that is to be left out of the copy.
/// </summary>
public class NullEvent : EventBase
{
}
