/*
 * Holds the persisted state of a test cell aggregate so it can be restored without replaying its
 * whole event stream. The state covers tag, state machine, initial and previous states,
 * capabilities, experiment and cell-group membership, build info, materials and amounts, and
 * device/channel placement. The two overrides at the bottom tell the snapshot base that this
 * aggregate allows snapshots and uses a threshold of 20 events. UpperPlungerMaterial is a plain
 * ICellsMaterial holding an id and a name.
 */
using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.StateMachine;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate
{
    public class TestCellSnapshot : SnapshotBase
    {
        public string CellTag { get; set; }
        public ITestCellStateMachine TestCellStateMachine { get; set; }
        public TestCellState InitState { get; set; }
        /// <summary>
        /// Each pair links two TestCellState values, so one entry records a from/to step rather
        /// than a single state.
        /// </summary>
        public IList<KeyValuePair<TestCellState, TestCellState>> HistoryStates { get; set; }
        public IList<ITestCellCapability> Capabilities { get; set; }
        public bool IsReusableCell { get; set; }
        public string ExperimentName { get; set; }
        public string CellGroupName { get; set; }
        public Guid ExperimentId { get; set; }
        public Guid CellGroupId { get; set; }
        /// <summary>
        /// The AvailableIn* ids and names are stored separately from ExperimentId/CellGroupId and
        /// their names, so a cell can carry both sets of membership data at once.
        /// </summary>
        public Guid AvailableInExperimentId { get; set; }
        public string AvailableInExperimentName { get; set; }
        public Guid AvailableInCellGroupId { get; set; }
        public string AvailableInCellGroupName { get; set; }
        public Guid ExperimentCellId { get; set; }
        public Guid CellBuildId { get; set; }
        public int BuildNumber { get; set; }

        /// <summary>
        /// Materials are held through the ICellsMaterial interface, so any implementing type, such
        /// as UpperPlungerMaterial below, can be stored in any of these slots.
        /// </summary>
        public ICellsMaterial Electrode1Material { get; set; }
        public ICellsMaterial Electrode2Material { get; set; }
        public ICellsMaterial ElectrolyteMaterial { get; set; }
        public ICellsMaterial InsulationSleeveMaterial { get; set; }
        public ICellsMaterial LowerPlungerMaterial { get; set; }
        public ICellsMaterial SealingRingMaterial { get; set; }
        public ICellsMaterial UpperPlungerMaterial { get; set; }

        /// <summary>
        /// Amounts use decimal, so stored values keep exact decimal digits rather than binary
        /// floating-point rounding.
        /// </summary>
        public decimal Electrode1Weight { get; set; }
        public decimal Electrode2Weight { get; set; }
        public decimal ElectrolyteVolume { get; set; }

        public Guid DeviceId { get; set; }
        public Guid ChannelId { get; set; }
        public string DeviceName { get; set; }
        public string ChannelName { get; set; }

        public bool HasPatButton { get; set; }
        public bool ExperimentHasBeenRun { get; set; }

        public string Hash { get; set; }

        public override bool AllowSnapshots => true;
        /// <summary>
        /// Returned to the snapshot base as its event-count threshold for this aggregate.
        /// </summary>
        public override int NumberOfEventsBeforeSnapshot => 20;
    }

    /// <summary>
    /// Concrete ICellsMaterial carrying only MaterialId and Name.
    /// </summary>
    public class UpperPlungerMaterial : ICellsMaterial
    {
        public Guid MaterialId { get; set; }
        public string Name { get; set; }
    }
}
