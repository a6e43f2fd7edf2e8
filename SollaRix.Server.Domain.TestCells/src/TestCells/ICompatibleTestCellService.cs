namespace SollaRix.Server.Domain.TestCells.TestCells;

/// <summary>
/// Lists the test cells that fit a cell group; the query handlers are implemented explicitly.
/// </summary>
public interface ICompatibleTestCellService;
