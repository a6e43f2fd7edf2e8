namespace SollaRix.Server.Contract.Infrastructure.Commands;

/// <summary>
/// Names the retry or handling policy chosen for a command failure.
/// </summary>
public enum CommandPolicyEnum
{
	Concurrency,
	HttpTransport,
	TooEarlyChannelData,
	TooEarlyMeasurementData,
	DirectoryNotFound,
	TooEarlyMaterialTypeData,
	TooEarlyDefaultScript,
	TooEarlyReadModelData,
	TooEarlyComposerCompleteData,
	RetryControllerMessage,
	ProjectionManager,
	// Policies looked up by the event-sourced parts (read models, subscriptions, controller HTTP).
	RetryTransient,
	RetryPolicy,
	ReadModelPolicy,
	MediumPolicy,
	Resiliency,
	SECONDARY
}
