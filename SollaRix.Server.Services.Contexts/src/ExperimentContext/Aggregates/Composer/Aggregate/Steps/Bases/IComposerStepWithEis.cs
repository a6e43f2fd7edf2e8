/*
 * Extends electrode steps directly, so it has no Value or Range. Amplitude, From and To each carry
 * a prefix, while frequencies per decade, average and order magnitude are bare numbers.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases;

public interface IComposerStepWithEis : IComposerStepWithElectrodes
{
    decimal Amplitude { get; set; }
    SiPrefixEnum AmplitudeSiPrefix { get; set; }

    decimal From { get; set; }
    SiPrefixEnum FromSiPrefix { get; set; }

    decimal To { get; set; }
    SiPrefixEnum ToSiPrefix { get; set; }

    int FrequenciesPerDecade { get; set; }

    decimal Average { get; set; }

    decimal OrderMagnitude { get; set; }
}
