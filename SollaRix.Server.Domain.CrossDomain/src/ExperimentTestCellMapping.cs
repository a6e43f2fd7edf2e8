/*
 * Converts test cell build DTOs, including their state enum, into experiment-side build records.
 */
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Experiments.Definition.Cross;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;

namespace SollaRix.Server.Domain.CrossDomain;

public static class ExperimentTestCellMapping
{
    public static ExperimentTestCellBuild? ToExperimentDto(this CellBuildDto? cellBuild)
    {
        if (cellBuild == null)
        {
            return null;
        }
        // Composition and Experiment may be null. Missing composition gives an empty field array,
        // and a missing experiment leaves ExperimentId and ExperimentName null. Converting the
        // state throws for any state other than the two that are mapped.
        return new ExperimentTestCellBuild
        {
            State = cellBuild.State.ToExperimentDto(),
            Fields = cellBuild.Composition?.Fields ?? Array.Empty<Common.Contract.DynamicFields.IDynamicField>(),
            TestCellBuildNumber = cellBuild.BuildNumber,
            ExperimentId = cellBuild.Experiment?.ExperimentId,
            ExperimentName = cellBuild.Experiment?.ExperimentName
        };
    }


    /// <summary>
    /// Maps the build state by name; any other value throws NotSupportedException.
    /// </summary>
    public static ExperimentCellBuildStateEnum ToExperimentDto(
        this CellBuildStateEnumDto state)
    {
        return state switch
        {
            CellBuildStateEnumDto.Assembled => ExperimentCellBuildStateEnum.Assembled,
            CellBuildStateEnumDto.Disassembled => ExperimentCellBuildStateEnum.Disassembled,

            _ => throw new NotSupportedException()
        };
    }
}
