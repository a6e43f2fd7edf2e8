namespace SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;

/// <summary>
/// Something a test cell can do or carries, detected from its EEPROM content. The concrete
/// capabilities are records, so two capabilities are equal when their type and values are.
/// </summary>
public interface ITestCellCapability
{
}

/// <summary>
/// A capability that decides which cell group a test cell may join: cells of one group must have
/// the same group-aware capabilities (see EnumerableExtensions.TestCellCapabilitiesEqual).
/// </summary>
public interface ITestCellGroupAwareCapability : ITestCellCapability
{
}

/// <summary>
/// A capability that only chooses the picture shown for a test cell; it does not affect grouping.
/// </summary>
public interface ITestCellPictureCapability : ITestCellCapability
{
}
