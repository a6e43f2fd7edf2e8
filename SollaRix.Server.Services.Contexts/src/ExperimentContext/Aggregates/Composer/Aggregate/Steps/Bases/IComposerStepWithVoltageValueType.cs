/*
 * Adds a voltage value type to value steps, parallel to the current value type variant.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases;

public interface IComposerStepWithVoltageValueType : IComposerStepWithValue
{
    VoltageValueTypeEnum VoltageValueType { get; set; }
}
