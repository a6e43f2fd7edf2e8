/*
 * Adds a current value type to value steps. Differential capacity steps build on it.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases;

public interface IComposerStepWithCurrentValueType : IComposerStepWithValue
{
    CurrentValueTypeEnum CurrentValueType { get; set; }
}
