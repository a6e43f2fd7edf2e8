/*
 * Query response holding a material template for a cell composition: a CompositionItem for each
 * part plus the electrolyte volume. The constructor only forwards the id and version to
 * ResponseBase, so every item stays null until assigned.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using System;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CompositionTemplates;

public class CompositionTemplate : ResponseBase
{
    public CompositionTemplate(Guid responseId, long versionNumber) : base(responseId, versionNumber)
    {
    }

    public CompositionItem Electrode1 { get; set; }

    public CompositionItem Electrode2 { get; set; }

    public CompositionItem Electrolyte { get; set; }

    public decimal ElectrolyteVolume { get; set; }

    public CompositionItem Seperator { get; set; }

    public CompositionItem SealingRing { get; set; }

    public CompositionItem LowerPlunger { get; set; }

    public CompositionItem UpperPlunger { get; set; }
}
