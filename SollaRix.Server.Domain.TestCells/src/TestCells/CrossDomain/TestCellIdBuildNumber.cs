namespace SollaRix.Server.Domain.TestCells.TestCells.CrossDomain;

/// <summary>
/// A test cell id and cell build number
/// </summary>
public record struct TestCellIdBuildNumber(Guid TestCellId, int CellBuildNumber);
