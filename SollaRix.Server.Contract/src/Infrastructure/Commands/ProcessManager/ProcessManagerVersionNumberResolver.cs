namespace SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager;

/// <summary>
/// Es sind nur Commands in Bearbeitung wenn die Version 0 <see cref="ICommandQueue.AddCommandAsync"/>, <see cref="IAggregateRepository.GetEventsAsync"/>
/// </summary>
public enum ProcessManagerVersionNumberResolver
{
	/// <summary>
	/// Chooses whether the version comes from the command or is looked up in the event store.
	/// </summary>
	CommandVersionNumber,
	QuerVersionNumberFromEventStore,
	/// <summary>
	/// Same as CommandVersionNumber: the handler runs with the command's own version and the
	/// aggregate's concurrency check decides.
	/// </summary>
	ExecuteHandlerWithConcurrencyCheck = CommandVersionNumber
}
