/*
 * Records which test cell a script execution refers to, with build number, tag, PatCellType and
 * composition.
 */
using SollaRix.Server.Domain.Common.Contract.TestCells;

namespace SollaRix.Server.Domain.Measurements.Contract;

public record ScriptExecutionTestCellReferenceDto(Guid TestCellId, int CellBuildNumber, string CellTag,
    TestCellPatCellType PatCellType, ScriptExecutionCompositionDto Composition)
{
    /// <summary>
    /// The small form keeps only the id, tag and PatCellType and drops the build number and
    /// composition.
    /// </summary>
    public SmallScriptExecutionTestCellReferenceDto ToSmallDto() => new(TestCellId, CellTag, PatCellType);
}

public record SmallScriptExecutionTestCellReferenceDto(Guid TestCellId, string CellTag,
    TestCellPatCellType PatCellType);
