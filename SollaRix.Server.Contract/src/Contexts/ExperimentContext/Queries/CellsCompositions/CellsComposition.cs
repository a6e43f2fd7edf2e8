/*
 * Query response describing what an experiment's cells are made of: a CellsMaterial for each part
 * (upper and lower plunger, sealing ring, both electrodes, insulation sleeve, electrolyte), the
 * electrolyte volume, the number of reusable cells and the test cell capabilities. The constructor
 * assigns each argument one-to-one to the matching property without checks or defaults, so a null
 * material argument stays null.
 */
using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;
using SollaRix.Server.Contract.Infrastructure.Queries;
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsCompositions;

public class CellsComposition : ResponseBase
{
    public CellsComposition(Guid responseId, long versionNumber, Guid experimentId, CellsMaterial upperPlunger,
        CellsMaterial sealingRing, CellsMaterial lowerPlunger, CellsMaterial electrode1, CellsMaterial electrode2,
        CellsMaterial insulationSleeve, CellsMaterial electrolyte, decimal electrolyteVolume,
        int numberOfReusableCells, IList<ITestCellCapability> testCellCapabilities) : base(responseId,
        versionNumber)
    {
        ExperimentId = experimentId;
        UpperPlunger = upperPlunger;
        SealingRing = sealingRing;
        LowerPlunger = lowerPlunger;
        Electrode1 = electrode1;
        Electrode2 = electrode2;
        InsulationSleeve = insulationSleeve;
        Electrolyte = electrolyte;
        ElectrolyteVolume = electrolyteVolume;
        NumberOfReusableCells = numberOfReusableCells;
        TestCellCapabilities = testCellCapabilities;
    }

    public Guid ExperimentId { get; set; }

    /// <summary>
    /// Each part is a CellsMaterial pairing a MaterialId with a Name; a material built with its
    /// parameterless constructor has an empty Name rather than null.
    /// </summary>
    public CellsMaterial UpperPlunger { get; set; }

    public CellsMaterial SealingRing { get; set; }

    public CellsMaterial LowerPlunger { get; set; }

    public CellsMaterial Electrode1 { get; set; }

    public CellsMaterial Electrode2 { get; set; }

    public CellsMaterial InsulationSleeve { get; set; }

    public CellsMaterial Electrolyte { get; set; }

    public decimal ElectrolyteVolume { get; set; }

    public int NumberOfReusableCells { get; set; }
    public IList<ITestCellCapability> TestCellCapabilities { get; set; }
}
