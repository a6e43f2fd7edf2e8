/*
 * Record for a test cell within a script execution, adding build number, tag, PAT cell type and
 * composition to BaseEntity.
 */
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Utils.Common.Domains;

namespace SollaRix.Server.Domain.Measurements.Models;

public record ScriptExecutionTestCell(
    Guid TestCellId,
    int CellBuildNumber,
    string CellTag,
    TestCellPatCellType PatCellType,
    ScriptExecutionComposition Composition) : BaseEntity
{
    /// <summary>
    /// Joins tag and build number; for example, tag "A" with build 3 gives "A #3".
    /// </summary>
    public string ToDisplayName()
    {
        return $"{CellTag} #{CellBuildNumber}";
    }
}
