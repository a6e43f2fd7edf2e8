/*
 * Enumerates the two build states a test cell can be in.
 */
namespace SollaRix.Server.Domain.TestCells.Contract.Dtos;

public enum CellBuildStateEnumDto
{
    /// <summary>
    /// Value zero, so an unset field reads as Disassembled.
    /// </summary>
    Disassembled,

    Assembled
}
