/*
 * Exposes a nullable voltage value type, the counterpart to the non-nullable property on
 * IComposerStepWithVoltageValueType.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

public interface IComposerStepVoltageValueType : ICommand
{
    VoltageValueTypeEnum? VoltageValueType { get; set; }
}
