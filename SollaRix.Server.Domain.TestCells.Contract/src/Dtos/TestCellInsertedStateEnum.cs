namespace SollaRix.Server.Domain.TestCells.Contract.Dtos;

/// <summary>
/// Unknown is 0, so an unset value of this type reads as Unknown.
/// </summary>
public enum TestCellInsertedStateEnum
{
    /// <summary>
    /// The test cell has not been used yet and its state is unknown.
    /// </summary>
    Unknown,

    /// <summary>
    /// The test cell has been used and a battery cell was inserted.
    /// </summary>
    Yes,

    /// <summary>
    /// The test cell has been used and no battery cell was inserted.
    /// </summary>
    No
}
