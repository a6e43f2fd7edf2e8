/*
 * Mutable test cell entity identified by a tag, with an optional current build and an optional
 * PatButton.
 */
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Utils.Common.Domains;

namespace SollaRix.Server.Domain.TestCells.TestCells.Models;

public record TestCell(string CellTag): BaseEntity, IWithPatButton
{
    public CellBuild? CurrentBuild { get; set; }

    public TestCellMainType MainType { get; set; }

    public PatButton? PatButton { get; set; }

    /// <summary>
    /// Redeclared with set, so the tag can still change after construction.
    /// </summary>
    public string CellTag { get; set; } = CellTag;
}
