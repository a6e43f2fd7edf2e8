/*
 * Carries a test cell's identity, channel assignment, experiment, state flags and current build,
 * and turns tag and build into a short display string.
 */
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Contract.Dtos;

public record CompatibleTestCellDto : IServerDto
{
    public Guid Id { get; init; }

    public string CellTag { get; init; } = string.Empty;

    public ChannelReferenceDto? Assignment { get; set; }

    public bool HasPatButton { get; init; }

    public CellGroupReferenceDto? Experiment;

    public bool IsInUse { get; set; }

    public bool IsRunning { get; set; }

    public TestCellMainType MainType { get; set; }

    public TestCellPatCellType PatCellType { get; init; }

    public CellBuildDto? CurrentBuild { get; set; }

    public string ToReferenceString()
    {
        if (CurrentBuild is null)
        {
            return CellTag;
        }

        // With tag "A1", build 3 and build name "X" the result is "A1 #3 X"; a null Composition or
        // an empty name gives "A1 #3", and no build gives just "A1".
        var buildName = CurrentBuild.Composition?.Fields
            .GetBuildName();

        if (!string.IsNullOrEmpty(buildName))
        {
            return $"{CellTag} #{CurrentBuild.BuildNumber} {buildName}";
        }

        return $"{CellTag} #{CurrentBuild.BuildNumber}";
    }
}
