/*
 * Identifies a test cell by Id and Tag; build, PAT cell type and button details can be set after
 * construction.
 */
using SollaRix.Server.Domain.Common.Contract.TestCells;
using System;

namespace SollaRix.Server.Domain.Experiments.Definition.Cross;

public record ExperimentTestCell(Guid Id, string Tag)
{
    public ExperimentTestCellBuild? CellBuild { get; set; }
    public TestCellPatCellType TestCellPatCellType { get; set; }
    public PatButton? PatButton { get; set; }
}
