/*
 * Init-only record for one dashboard cell: a PAT button flag, optional test-cell identity and
 * classification, and optional experiment and composition details.
 */
using SollaRix.Server.Domain.Controllers.Contract.Dtos;

namespace SollaRix.Server.Domain.Controllers.Contract.Dashboard.Dtos;

public record DashboardCellDto
{
    public bool HasPatButton { get; init; }

    public Guid? TestCellId { get; init; }
    public string? CellTag { get; init; }
    public int? CellVariant { get; init; }
    public int? CellType { get; init; }

    public ExperimentHintDto? Experiment { get; init; }

    public DashboardCompositionDto? Composition { get; init; }
}
