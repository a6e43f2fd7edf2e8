using SollaRix.Server.Domain.Common.Contract.TestCells;

namespace SollaRix.Server.Domain.Controllers.Contract.Dtos;

/// <summary>
/// Data object representing a cell from the perspective of the frontend.
/// </summary>
public record CellDto
{
    /// <summary>
    /// Indicator whether the cell contains cells for PAT-buttons.
    /// </summary>
    public bool HasPatButton { get; init; }
    
    /// <summary>
    /// Id of the test cell of the cell in case it was taken from a test cell
    /// </summary>
    public Guid? TestCellId { get; init; }

    /// <summary>
    /// Cells tag name
    /// </summary>
    public string? CellTag { get; init; }

    /// <summary>
    /// Variant ID of the cell
    /// </summary>
    public int? CellVariant { get; init; }

    /// <summary>
    /// Cell type ID of the cell
    /// </summary>
    public int? CellType { get; init; }

    /// <summary>
    /// Experiment for which the cell is being used.
    /// </summary>
    public ExperimentHintDto? Experiment { get; init; }

    /// <summary>
    /// Name of the cell config build
    /// </summary>
    public string? BuildName { get; set; }

    /// <summary>
    /// Number of the cell config build
    /// </summary>
    public int? BuildNumber { get; set; }

    /// <summary>
    /// Type of the cell as in the associated <see cref="TestCell"/>
    /// </summary>
    public TestCellPatCellType? TestCellType { get; set; }
}
