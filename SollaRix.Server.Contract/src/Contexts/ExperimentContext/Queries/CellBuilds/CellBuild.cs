using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.CellBuilds;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellBuilds;

/// <summary>
///     Query result containing cell build information.
/// </summary>
public class CellBuild : ResponseBase
{
    /// <summary>
    ///     Query result containing cell build information.
    /// </summary>
    public CellBuild(Guid responseId, long versionNumber, string cellTag, Guid experimentId, Guid cellGroupId, TestCellStateEnum? cellBuildStateEnum, IList<ITestCellCapability> capabilities, string typeName, decimal electrode1Weight, decimal electrode2Weight, decimal electrolyteVolume, string experimentName, string cellGroupName, ICellBuildCellsMaterial electrode1Material, ICellBuildCellsMaterial electrode2Material, ICellBuildCellsMaterial electrolyteMaterial, ICellBuildCellsMaterial insulationSleeveMaterial, ICellBuildCellsMaterial lowerPlungerMaterial, ICellBuildCellsMaterial sealingRingMaterial, ICellBuildCellsMaterial upperPlungerMaterial, Guid experimentCellId, int buildNumber, string tags, Guid testCellId) : base(responseId, versionNumber)
    {
        // Every argument is stored as passed, with no null checks or copying. The Capabilities
        // list and the material objects are shared with the caller, so changes the caller makes
        // after construction show up in this result.
        CellTag = cellTag;
        ExperimentId = experimentId;
        CellGroupId = cellGroupId;
        // The state is nullable and is stored even when null. Readers of CellBuildStateEnum must
        // handle a build that has no state, and must not treat it as a default enum value.
        CellBuildStateEnum = cellBuildStateEnum;
        Capabilities = capabilities;
        TypeName = typeName;
        Electrode1Weight = electrode1Weight;
        Electrode2Weight = electrode2Weight;
        ElectrolyteVolume = electrolyteVolume;
        ExperimentName = experimentName;
        CellGroupName = cellGroupName;
        // The seven material arguments are assigned by name, in the same order as the constructor
        // parameters. All of them share the type ICellBuildCellsMaterial, so swapping two
        // arguments at a call site still compiles and silently mislabels a material.
        Electrode1Material = electrode1Material;
        Electrode2Material = electrode2Material;
        ElectrolyteMaterial = electrolyteMaterial;
        InsulationSleeveMaterial = insulationSleeveMaterial;
        LowerPlungerMaterial = lowerPlungerMaterial;
        SealingRingMaterial = sealingRingMaterial;
        UpperPlungerMaterial = upperPlungerMaterial;
        // ExperimentCellId and TestCellId are separate Guids taken from separate parameters.
        // Passing one in place of the other is not caught here.
        ExperimentCellId = experimentCellId;
        BuildNumber = buildNumber;
        Tags = tags;
        TestCellId = testCellId;
    }

    /// <summary>
    ///     Cell tag.
    /// </summary>
    public string CellTag { get; set; }

    /// <summary>
    ///     Experiment ID.
    /// </summary>
    public Guid ExperimentId { get; set; }

    /// <summary>
    ///     Cell Group ID.
    /// </summary>
    public Guid CellGroupId { get; set; }

    /// <summary>
    ///     Cell build state.
    /// </summary>
    public TestCellStateEnum? CellBuildStateEnum { get; set; }

    /// <summary>
    ///     Test cell capabilities.
    /// </summary>
    public IList<ITestCellCapability> Capabilities { get; set; }

    /// <summary>
    ///     Device type name.
    /// </summary>
    public string TypeName { get; set; }

    /// <summary>
    ///     Cell electrode 1 weight.
    /// </summary>
    public decimal Electrode1Weight { get; set; }

    /// <summary>
    ///     Cell electrode 2 weight.
    /// </summary>
    public decimal Electrode2Weight { get; set; }

    /// <summary>
    ///     Cell electrolyte volume.
    /// </summary>
    public decimal ElectrolyteVolume { get; set; }

    /// <summary>
    ///     Experiment name in which cell build meight be contained.
    /// </summary>
    public string ExperimentName { get; set; }

    /// <summary>
    ///     Cell group name containing cell build.
    /// </summary>
    public string CellGroupName { get; set; }

    /// <summary>
    ///     Electrode 1 material.
    /// </summary>
    public ICellBuildCellsMaterial Electrode1Material { get; set; }

    /// <summary>
    ///     Electrode 2 material.
    /// </summary>
    public ICellBuildCellsMaterial Electrode2Material { get; set; }

    /// <summary>
    ///     Electrolyte material.
    /// </summary>
    public ICellBuildCellsMaterial ElectrolyteMaterial { get; set; }

    /// <summary>
    ///     Insulation sleeve material.
    /// </summary>
    public ICellBuildCellsMaterial InsulationSleeveMaterial { get; set; }

    /// <summary>
    ///     Lower plunger material.
    /// </summary>
    public ICellBuildCellsMaterial LowerPlungerMaterial { get; set; }

    /// <summary>
    ///     Sealing ring material.
    /// </summary>
    public ICellBuildCellsMaterial SealingRingMaterial { get; set; }

    /// <summary>
    ///     Upper plunger material.
    /// </summary>
    public ICellBuildCellsMaterial UpperPlungerMaterial { get; set; }

    /// <summary>
    ///     Experiment cell ID.
    /// </summary>
    public Guid ExperimentCellId { get; set; }

    /// <summary>
    ///     Cell build number.
    /// </summary>
    public int BuildNumber { get; set; }

    /// <summary>
    ///     Tags.
    /// </summary>
    public string Tags { get; set; }

    /// <summary>
    ///     Test Cell ID.
    /// </summary>
    public Guid TestCellId { get; set; }
}

/// <summary>
///     Filtered query for invoking cell builds.
/// </summary>
public class GetFilteredCellBuildQuery : GetFilteredQuery
{
    /// <summary>
    ///     Cell build state.
    /// </summary>
    public TestCellStateEnum? State { get; set; }

    /// <summary>
    ///     Type for filterd search.
    /// </summary>
    public string? Type { get; set; }
}
