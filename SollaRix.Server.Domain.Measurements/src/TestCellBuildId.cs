/*
 * Identifies one build of a test cell by the cell's id and build number.
 */
namespace SollaRix.Server.Domain.Measurements;

public record struct TestCellBuildId(Guid TestCellId, int CellBuildNumber);
