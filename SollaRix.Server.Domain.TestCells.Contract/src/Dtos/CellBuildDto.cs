/*
 * Describes one numbered test cell build, with its cell group reference, state, composition and a
 * timestamped history.
 */
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Mapping;

namespace SollaRix.Server.Domain.TestCells.Contract.Dtos;

public record CellBuildDto : IServerDto
{
    [Key]
    public int BuildNumber { get; init; }
    public CellGroupReferenceDto Experiment { get; set; }
    public CellBuildStateEnumDto State { get; init; }
    public TestCellCompositionDto Composition { get; init; }
    /// <summary>
    /// Starts as an empty array, so an unset history is never null.
    /// </summary>
    public CellBuildHistoryRecordDto[] History { get; init; } = [];
}
