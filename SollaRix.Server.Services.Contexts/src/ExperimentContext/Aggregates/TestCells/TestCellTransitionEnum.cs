/*
 * Test cell transitions, which Newtonsoft.Json writes and reads by name rather than by number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells;

[JsonConverter(typeof(StringEnumConverter))]
public enum TestCellTransitionEnum
{
    NoTransition,
    Disassemble,
    Assemble,
    Assign,
    Run,
    /// <summary>
    /// Insert is pinned to 6, leaving 5 without a member, and the members after it continue from 7.
    /// </summary>
    Insert = 6,
    StopCell,
    ChangeTestCellType,
    ChangeTestCellTag,
    ChangeElectrodeWeight,
    AddTestCellToCellGroup,
    RemoveTestCellFromCellGroup,
    AddTestCellAsAvailable,
    RemoveTestCellAsAvailable,
}
