/*
 * Positional record that pairs an integer cell type with a cell variant and compares by value.
 */
namespace SollaRix.Server.Domain.Common.Contract.TestCells;

public record PatButton(int CellType, int CellVariant);
