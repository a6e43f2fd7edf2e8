using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ReusableTestCells;

/// <summary>
/// Read model for ReusableTestCell.
/// </summary>
public class ReusableTestCell : ResponseBase
{
    /// <summary>
    /// Constuctor for ReusableTestCell.
    /// </summary>
    public ReusableTestCell(
        Guid responseId,
        long versionNumber,
        string cellTag,
        Guid experimentId,
        Guid cellGroupId,
        string experimentName,
        string cellGroupName,
        decimal electrode1Weight,
        decimal electrode2Weight,
        decimal electrolyteVolume,
        ICellsMaterial electrode1Material,
        ICellsMaterial electrode2Material,
        ICellsMaterial electrolyteMaterial,
        ICellsMaterial insulationSleeveMaterial,
        ICellsMaterial lowerPlungerMaterial,
        ICellsMaterial sealingRingMaterial,
        ICellsMaterial upperPlungerMaterial,
        IList<ITestCellCapability> capabilities,
        DateTimeOffset experimentFinishedTime,
        TestCellStateEnum testCellStateEnum,
        InsertedStateEnum insertedStateEnum,
        Guid currentExperimentId,
        Guid currentCellGroupId,
        string hash
    ) : base(responseId, versionNumber)
    {
        // Every argument is stored as given, with no null checks on strings, materials or the
        // capability list.
        CellTag = cellTag;
        ExperimentId = experimentId;
        CellGroupId = cellGroupId;
        ExperimentName = experimentName;
        CellGroupName = cellGroupName;
        Electrode1Weight = electrode1Weight;
        Electrode2Weight = electrode2Weight;
        ElectrolyteVolume = electrolyteVolume;
        // The material properties and ElectrolyteVolume have private setters, so after
        // construction only this class can change them; the other properties stay publicly
        // settable.
        Electrode1Material = electrode1Material;
        Electrode2Material = electrode2Material;
        ElectrolyteMaterial = electrolyteMaterial;
        InsulationSleeveMaterial = insulationSleeveMaterial;
        LowerPlungerMaterial = lowerPlungerMaterial;
        SealingRingMaterial = sealingRingMaterial;
        UpperPlungerMaterial = upperPlungerMaterial;
        Capabilities = capabilities;
        // ExperimentFinishedTime is a DateTimeOffset and keeps its UTC offset, so comparisons
        // between cells are unaffected by each server's local time zone.
        ExperimentFinishedTime = experimentFinishedTime;
        // Here the state is not nullable, unlike in TestCell, so every reusable cell carries a
        // concrete state value.
        TestCellStateEnum = testCellStateEnum;
        InsertedStateEnum = insertedStateEnum;
        CurrentExperimentId = currentExperimentId;
        CurrentCellGroupId = currentCellGroupId;
        // This is the Hash matched against GetCompatibleTestCellsQuery.Hash, so it has to be set
        // for a cell to be found as compatible.
        Hash = hash;
    }

    /// <summary>
    /// TestCell tag.
    /// </summary>
    public string CellTag { get; set; }

    /// <summary>
    /// ExperimetId of TestCell.
    /// </summary>
    public Guid ExperimentId { get; set; }

    /// <summary>
    /// CellGroupId of TestCell.
    /// </summary>
    public Guid CellGroupId { get; set; }

    /// <summary>
    /// Capabilities of testCell.
    /// </summary>
    public IList<ITestCellCapability> Capabilities { get; set; }

    /// <summary>
    /// Hash for the compatible ReusableTestCell.
    /// </summary>
    public string Hash { get; set; }

    /// <summary>
    /// Last experimentName of TestCell.
    /// </summary>
    public string ExperimentName { get; set; }

    /// <summary>
    /// Last cellGroupName of TestCell.
    /// </summary>
    public string CellGroupName { get; set; }

    /// <summary>
    /// Weight of first electrode.
    /// </summary>
    public decimal Electrode1Weight { get; set; }

    /// <summary>
    /// Weight of second electrode.
    /// </summary>
    public decimal Electrode2Weight { get; set; }

    /// <summary>
    /// TestCellState of TestCell.
    /// </summary>
    public TestCellStateEnum TestCellStateEnum { get; set; }

    /// <summary>
    /// Inserted state of TestCell.
    /// </summary>
    public InsertedStateEnum InsertedStateEnum { get; set; }

    /// <summary>
    /// ExperimentId of current experiment.
    /// </summary>
    public Guid CurrentExperimentId { get; set; }

    /// <summary>
    /// CellGroupId of current cell group.
    /// </summary>
    public Guid CurrentCellGroupId { get; set; }

    /// <summary>
    /// Timestamp for the time teh TestCell was returned.
    /// </summary>
    public DateTimeOffset ExperimentFinishedTime { get; set; }

    /// <summary>
    /// Volume of electrolyte.
    /// </summary>
    public decimal ElectrolyteVolume { get; private set; }

    /// <summary>
    /// Material of first electrode.
    /// </summary>
    public ICellsMaterial Electrode1Material { get; private set; }

    /// <summary>
    /// Material of second electrode.
    /// </summary>
    public ICellsMaterial Electrode2Material { get; private set; }

    /// <summary>
    /// Material of electrolyte.
    /// </summary>
    public ICellsMaterial ElectrolyteMaterial { get; private set; }

    /// <summary>
    /// Material of insulation sleeve.
    /// </summary>
    public ICellsMaterial InsulationSleeveMaterial { get; private set; }

    /// <summary>
    /// Material of lower plunger.
    /// </summary>
    public ICellsMaterial LowerPlungerMaterial { get; private set; }

    /// <summary>
    /// Material of seeling ring.
    /// </summary>
    public ICellsMaterial SealingRingMaterial { get; private set; }

    /// <summary>
    /// Material of upper plunger.
    /// </summary>
    public ICellsMaterial UpperPlungerMaterial { get; private set; }
}
