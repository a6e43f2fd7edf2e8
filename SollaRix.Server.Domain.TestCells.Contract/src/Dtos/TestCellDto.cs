/*
 * Describes a test cell with its builds, capabilities and cell type, and builds a display name
 * from its newest assembled build. The extension method picks the cell whose PAT cell type sorts
 * first.
 */
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Contract.Dtos;

public record TestCellDto : IServerDto
{
    public Guid Id { get; init; }
    public string CellTag { get; init; }
    public ChannelReferenceDto? Assignment { get; init; }
    public bool HasPatButton { get; init; }
    public CellGroupReferenceDto? Experiment { get; set; }
    public bool InUse { get; set; }
    public bool IsTesting { get; set; }
    public CellBuildDto[] Builds { get; set; }

    /// <summary>
    /// Null when no build is Assembled; among several assembled builds, the one with the highest
    /// BuildNumber wins.
    /// </summary>
    public CellBuildDto? LatestAssembledBuild => Builds
        .Where(i => i.State == CellBuildStateEnumDto.Assembled)
        .MaxBy(i => i.BuildNumber);

    public TestCellCapabilityEnum[] Capabilities { get; init; }

    public TestCellMainType MainType { get; set; }
    public TestCellPatCellType PatCellType { get; init; }
    public PatButton? PatButton { get; set; }


    public string ToHumanReadableName()
    {
        var latestAssembled = LatestAssembledBuild;
        if (latestAssembled == null)
        {
            return CellTag ?? "";
        }

        // A null Composition interpolates as empty text, so tag "C1" with build 3 gives "C1 #3 ",
        // and Trim turns it into "C1 #3".
        return $"{CellTag} #{latestAssembled.BuildNumber} {(latestAssembled.Composition == null ? null : DynamicFieldsHelper.GetBuildName(latestAssembled.Composition.Fields))}".Trim();
    }

    /// <summary>
    /// The empty defaults let LatestAssembledBuild enumerate Builds on a new instance without a
    /// null check.
    /// </summary>
    public TestCellDto()
    {
        CellTag = string.Empty;
        Builds = Array.Empty<CellBuildDto>();
        Capabilities = Array.Empty<TestCellCapabilityEnum>();
    }
}

public static class TestCellDtoExtensions
{
    public static TestCellDto? GetLeadingCell(this IEnumerable<TestCellDto> testCells)
    {
        // Returns null for an empty sequence, and OrderBy keeps input order among cells with equal
        // types.
        return testCells.OrderBy(i => i.PatCellType).FirstOrDefault();
    }
}
