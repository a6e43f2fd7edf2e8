/*
 * Pairs a test cell reference with its build number, early-freed flag and composition.
 */
using SollaRix.Server.Domain.Measurements.Models;

namespace SollaRix.Server.Domain.Measurements.Executables;

public record ExecutableScriptTestCell(
    ScriptExecutionTestCellReference Reference,
    int TestCellBuild,
    bool FreedEarly,
    ScriptExecutionComposition TestCellComposition);
