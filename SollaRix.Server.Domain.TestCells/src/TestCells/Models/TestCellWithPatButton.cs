/*
 * Flat record of a cell tag plus two integer codes, CellType and CellVarian, with no base record.
 */
namespace SollaRix.Server.Domain.TestCells.TestCells.Models;

public record TestCellWithPatButton(string CellTag, int CellType, int CellVarian)
{
    public string CellTag { get; init; } = CellTag;
    
    public int CellType { get; init; } = CellType;
    
    public int CellVarian { get; init; } = CellVarian;
}
