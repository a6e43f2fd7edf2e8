/*
 * Record for an axis's visible range, with From and To kept as strings; its copy constructor
 * copies both required values.
 */
using System.Diagnostics.CodeAnalysis;

namespace SollaRix.Server.Domain.Common.Contract.Charts;
public record ChartAxisVisibleRangeDto
{
    [SetsRequiredMembers]
    protected ChartAxisVisibleRangeDto(ChartAxisVisibleRangeDto original)
    {
        From = original.From;
        To = original.To;
    }

    public ChartAxisVisibleRangeDto()
    {
    }

    public required string From { get; set; }

    public required string To { get; set; }
}
