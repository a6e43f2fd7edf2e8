/*
 * Converts cell build domain models into their DTO forms. The CellBuild overload builds its DTO by
 * calling the composition, history, state and script-execution overloads. The last script
 * execution becomes the build's Experiment reference, which is null when no execution is given.
 */
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.TestCells.CrossDomain;
using SollaRix.Server.Domain.TestCells.TestCells.Models;

namespace SollaRix.Server.Domain.TestCells.TestCells;

public static class TestCellMappingExtensions
{
    public static CellBuildDto ToDto(this CellBuild build, LastScriptExecution lastScriptExecution)
    {
        return new CellBuildDto()
        {
            Composition = ToDto(build.Composition),
            History = build.History.Select(i => ToDto(i)).ToArray(),
            State = ToDto(build.State),
            BuildNumber = build.BuildNumber,
            Experiment = lastScriptExecution.ToDto()
        };
    }

    public static TestCellCompositionDto ToDto(this TestCellComposition composition)
    {
        return new TestCellCompositionDto()
        {
            Fields = composition.Fields
        };
    }

    /// <summary>
    /// Renames on the way out: the record's Time becomes CreatedOn and its Event becomes Message.
    /// </summary>
    public static CellBuildHistoryRecordDto ToDto(this CellBuildHistory history)
    {
        return new CellBuildHistoryRecordDto()
        {
            CreatedOn = history.Time,
            Message = history.Event
        };
    }

    /// <summary>
    /// Only Disassembled and Assembled map; any other value throws instead of producing a default
    /// DTO state.
    /// </summary>
    public static CellBuildStateEnumDto ToDto(this CellBuildStateEnum state)
    {
        return state switch
        {
            CellBuildStateEnum.Disassembled => CellBuildStateEnumDto.Disassembled,
            CellBuildStateEnum.Assembled => CellBuildStateEnumDto.Assembled,
            _ => throw new ArgumentOutOfRangeException(nameof(state), state, null)
        };
    }

    public static CellGroupReferenceDto ToDto(this CellGroupReference reference)
    {
        return new CellGroupReferenceDto(reference.ExperimentId, reference.ExperimentName,
            reference.CellGroupId, reference.CellGroupName);
    }

    /// <summary>
    /// Declared on a nullable receiver so it can be called directly on a missing execution, as the
    /// CellBuild overload does, and then yields a null reference DTO.
    /// </summary>
    public static CellGroupReferenceDto? ToDto(this LastScriptExecution? lastScriptExecution)
    {
        if (lastScriptExecution is null)
        {
            return null;
        }

        return new CellGroupReferenceDto(lastScriptExecution.ExperimentId, lastScriptExecution.ExperimentName,
            lastScriptExecution.CellGroupId, lastScriptExecution.CellGroupName);
    }
}
