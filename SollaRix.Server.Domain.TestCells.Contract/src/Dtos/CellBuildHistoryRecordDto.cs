/*
 * One history entry for a cell build, keyed by creation time, with a message.
 */
using SollaRix.Server.Utils.Common.Mapping;

namespace SollaRix.Server.Domain.TestCells.Contract.Dtos;

public record CellBuildHistoryRecordDto
{
    [Key]
    public required DateTimeOffset CreatedOn { get; init; }
    public required string Message { get; init; }
}
