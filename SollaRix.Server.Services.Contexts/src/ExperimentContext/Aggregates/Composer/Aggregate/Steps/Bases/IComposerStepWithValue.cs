/*
 * Adds a prefixed value and a current range to electrode steps. The value-type step variants
 * extend it.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases;

public interface IComposerStepWithValue : IComposerStepWithElectrodes
{
    decimal Value { get; set; }
    SiPrefixEnum ValueSiPrefix { get; set; }
    CurrentRangeEnum Range { get; set; }
}
