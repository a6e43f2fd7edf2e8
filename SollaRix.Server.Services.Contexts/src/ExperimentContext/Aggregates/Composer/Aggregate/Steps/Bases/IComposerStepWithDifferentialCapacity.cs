/*
 * Adds differential capacity with its own prefix, inheriting the value, range and electrode
 * members through IComposerStepWithCurrentValueType.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases;

public interface IComposerStepWithDifferentialCapacity : IComposerStepWithCurrentValueType
{
    decimal DifferentialCapacity { get; set; }
    SiPrefixEnum DifferentialCapacitySiPrefix { get; set; }
}
