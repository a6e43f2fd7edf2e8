using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.TestCells;

/// <summary>
/// Read model for TestCell projection.
/// </summary>
public class TestCell : ResponseBase
{
    /// <summary>
    /// Constructor for TestCell.
    /// </summary>
    public TestCell(
        Guid responseId,
        long versionNumber,
        string cellTag,
        Guid experimentId,
        Guid cellGroupId,
        TestCellStateEnum? testCellStateEnum,
        IList<ITestCellCapability> capabilities,
        string typeName,
        decimal electrode1Weight,
        decimal electrode2Weight,
        decimal electrolyteVolume,
        string experimentName,
        string cellGroupName,
        ICellsMaterial electrode1Material,
        ICellsMaterial electrode2Material,
        ICellsMaterial electrolyteMaterial,
        ICellsMaterial insulationSleeveMaterial,
        ICellsMaterial lowerPlungerMaterial,
        ICellsMaterial sealingRingMaterial,
        ICellsMaterial upperPlungerMaterial,
        Guid experimentCellId,
        int buildNumber,
        bool isReusableCell,
        AcceptableTestCellTransitionsEnum acceptableTestCellTransitions,
        Guid channelId,
        Guid deviceId,
        Guid cellBuildId,
        string lastExperimentName,
        bool hasPatButton,
        string deviceName,
        string channelName,
        InsertedStateEnum insertedStateEnum,
        Guid lastExperimentId,
        Guid runningExperimentId
    ) : base(responseId, versionNumber)
    {
        // Every argument is stored as given, with no null or range checks, so a caller that passes
        // null for a string, list or material gets a read model holding that null.
        CellTag = cellTag;
        ExperimentCellId = experimentCellId;
        BuildNumber = buildNumber;
        IsReusableCell = isReusableCell;
        AcceptableTestCellTransitions = acceptableTestCellTransitions;
        ChannelId = channelId;
        DeviceId = deviceId;
        CellBuildId = cellBuildId;
        LastExperimentName = lastExperimentName;
        HasPatButton = hasPatButton;
        DeviceName = deviceName;
        ChannelName = channelName;
        InsertedStateEnum = insertedStateEnum;
        LastExperimentId = lastExperimentId;
        RunningExperimentId = runningExperimentId;
        // The state is nullable here, unlike in ReusableTestCell, so a cell with no state yet can
        // still be projected; consumers must handle the null case.
        TestCellStateEnum = testCellStateEnum;
        // The capability list is stored by reference, not copied, so changes the caller makes to
        // it afterwards show up in this read model.
        Capabilities = capabilities;
        TypeName = typeName;
        ExperimentId = experimentId;
        ExperimentName = experimentName;
        CellGroupId = cellGroupId;
        CellGroupName = cellGroupName;
        // Weights and volume are decimal rather than double, so values like 0.1 keep their exact
        // form through storage and display.
        Electrode1Weight = electrode1Weight;
        Electrode2Weight = electrode2Weight;
        ElectrolyteVolume = electrolyteVolume;
        // Materials are held as ICellsMaterial, so the concrete type that comes back depends on
        // how the serializer in use deals with interface-typed members.
        ElectrolyteMaterial = electrolyteMaterial;
        Electrode1Material = electrode1Material;
        Electrode2Material = electrode2Material;
        InsulationSleeveMaterial = insulationSleeveMaterial;
        LowerPlungerMaterial = lowerPlungerMaterial;
        SealingRingMaterial = sealingRingMaterial;
        UpperPlungerMaterial = upperPlungerMaterial;
    }

    /// <summary>
    /// TestCell tag.
    /// </summary>
    public string CellTag { get; set; }

    /// <summary>
    /// ExperimentCellId of linked experimentCell.
    /// </summary>
    public Guid ExperimentCellId { get; set; }

    /// <summary>
    /// BuildNumber of TestCell.
    /// </summary>
    public int BuildNumber { get; set; }

    /// <summary>
    /// If TestCell was used by an experiment.
    /// </summary>
    public bool IsReusableCell { get; set; }

    /// <summary>
    /// Acceptable Transition enum.
    /// </summary>
    public AcceptableTestCellTransitionsEnum AcceptableTestCellTransitions { get; set; }

    /// <summary>
    /// TestCell's channelId.
    /// </summary>
    public Guid ChannelId { get; set; }

    /// <summary>
    /// TestCell's deviceId
    /// </summary>
    public Guid DeviceId { get; set; }

    /// <summary>
    /// TestCell's cellBuildId.
    /// </summary>
    public Guid CellBuildId { get; set; }

    /// <summary>
    /// Name of the last specified Experiment for TestCell.
    /// </summary>
    public string LastExperimentName { get; set; }

    /// <summary>
    /// This instance of TestCell will run scripts through the device PAT Button.
    /// </summary>
    public bool HasPatButton { get; set; }

    /// <summary>
    /// Device name.
    /// </summary>
    public string DeviceName { get; set; }

    /// <summary>
    /// Channel name.
    /// </summary>
    public string ChannelName { get; set; }

    /// <summary>
    /// TestCell is inserted or not.
    /// </summary>
    public InsertedStateEnum InsertedStateEnum { get; set; }

    /// <summary>
    /// Experiment id of last experiment the TestCells got assigned to.
    /// </summary>
    public Guid LastExperimentId { get; set; }

    /// <summary>
    /// Experiment id of running experiment.
    /// </summary>
    public Guid RunningExperimentId { get; set; }

    /// <summary>
    /// ExperimentId of linked experimentCell.
    /// </summary>
    public Guid ExperimentId { get; set; }

    /// <summary>
    /// ExperimentName of linked experimentCell.
    /// </summary>
    public string ExperimentName { get; set; }

    /// <summary>
    /// CellGroupId of linked experimentCell.
    /// </summary>
    public Guid CellGroupId { get; set; }

    /// <summary>
    /// CellGroupName of linked experimentCell.
    /// </summary>
    public string CellGroupName { get; set; }

    /// <summary>
    /// TestCellState of TestCell.
    /// </summary>
    public TestCellStateEnum? TestCellStateEnum { get; set; }

    /// <summary>
    /// Capabilities of TestCell.
    /// </summary>
    public IList<ITestCellCapability> Capabilities { get; set; }

    /// <summary>
    /// Name of ICellsType.
    /// </summary>
    public string TypeName { get; set; }

    /// <summary>
    /// Weight of first electrode.
    /// </summary>
    public decimal Electrode1Weight { get; set; }

    /// <summary>
    /// Weight of second electrode.
    /// </summary>
    public decimal Electrode2Weight { get; set; }

    /// <summary>
    /// Volume of electrolyte.
    /// </summary>
    public decimal ElectrolyteVolume { get; set; }

    /// <summary>
    /// Material of first electrode.
    /// </summary>
    public ICellsMaterial Electrode1Material { get; set; }

    /// <summary>
    /// Material of second electrode.
    /// </summary>
    public ICellsMaterial Electrode2Material { get; set; }

    /// <summary>
    /// Material of electrolyte.
    /// </summary>
    public ICellsMaterial ElectrolyteMaterial { get; set; }

    /// <summary>
    /// Material of insulation sleeve.
    /// </summary>
    public ICellsMaterial InsulationSleeveMaterial { get; set; }

    /// <summary>
    /// Material of lower plunger.
    /// </summary>
    public ICellsMaterial LowerPlungerMaterial { get; set; }

    /// <summary>
    /// Material of sealing ring.
    /// </summary>
    public ICellsMaterial SealingRingMaterial { get; set; }

    /// <summary>
    /// Material of upper plunger.
    /// </summary>
    public ICellsMaterial UpperPlungerMaterial { get; set; }
}
