/*
 * Declares bodiless marker records, one per test cell capability; each compares equal to any other
 * instance of the same type, because records use value equality and these carry no state.
 */
using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Capabilities
{
    public record TestCell2ECoinAdapter12Capability : ITestCellGroupAwareCapability;

    public record TestCell2ECoinAdapter16Capability : ITestCellGroupAwareCapability;

    public record TestCell2ECoinAdapter20Capability : ITestCellGroupAwareCapability;

    public record TestCell2ECoinAdapter24Capability : ITestCellGroupAwareCapability;

    public record TestCell2ECoinAdapter30Capability : ITestCellGroupAwareCapability;

    public record TestCellCableAdapterCapability : ITestCellGroupAwareCapability;

    public record TestCellCustomCapability : ITestCellGroupAwareCapability;

    public record TestCellDisplacementSensorCapability : ITestCellGroupAwareCapability;

    public record TestCellForceSensorCapability : ITestCellGroupAwareCapability;

    public record TestCellLowerPlungerCapability : ITestCellGroupAwareCapability;

    /// <summary>
    /// The two picture capabilities implement ITestCellPictureCapability, not the group-aware
    /// interface used by every other record here.
    /// </summary>
    public record TestCellPictureCapability : ITestCellPictureCapability;

    public record TestCellPressPictureCapability : ITestCellPictureCapability;

    public record TestCellPressureSensorCapability : ITestCellGroupAwareCapability;

    public record TestCellQsDummyCapability : ITestCellGroupAwareCapability
    {
        /// <summary>
        /// Variant is set only at initialization and takes part in record equality.
        /// </summary>
        public int Variant { get; init; }

        /// <summary>
        /// CellType has no backing field, so it is always 5 and is left out of equality.
        /// </summary>
        public int CellType => 5;
    }

    public record TestCell3ECoinAdapterCapability : ITestCellGroupAwareCapability;
}
