/*
 * Names one chart source file and its output fields, empty unless assigned.
 */
namespace SollaRix.Server.Domain.Measurements.Contract;

public record ChartSourceFileDto
{
    public required string FileName { get; init; }

    public OutputFieldDto[] Fields { get; init; } = [];
}
