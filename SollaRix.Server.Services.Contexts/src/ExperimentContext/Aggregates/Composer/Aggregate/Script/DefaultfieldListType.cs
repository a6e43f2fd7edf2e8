/*
 * Distinguishes input field lists from output field lists. Input is zero and Output is one.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Script;

public enum DefaultfieldListType
{
	Input,
	Output
}
