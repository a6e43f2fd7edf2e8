/*
 * Builds the DTOs sent to clients from script models and converts script types between model and
 * DTO enums. ToDto combines a script with its optional executions and experiment to fill in
 * experiment info and a read-only flag, while ToListItemDto works out the script type from the
 * content.
 */
using SollaRix.Server.Domain.Common.Contract;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Common.Contract.Scripts.Dtos;
using SollaRix.Server.Domain.Scripts.Scripts.CrossDomain;
using SollaRix.Server.Domain.Scripts.Scripts.Models;

namespace SollaRix.Server.Domain.Scripts.Scripts.Extensions;

public static class ScriptExtensions {
    public static ScriptDto ToDto(this Script script, ScriptScriptExecution[]? executions,
        ScriptExperiment? experiment) {
        // Experiment info stays null unless an experiment is passed in.
        ExperimentScriptInfoDto? experimentScriptInfoDto = null;
        if (experiment != null) {
            experimentScriptInfoDto = new ExperimentScriptInfoDto();
            // A null or empty executions array gives false.
            experimentScriptInfoDto.HasExecutions = executions != null && executions.Any();
            if (executions != null) {
                // Only executions not finished in any way are grouped by cell group. The first
                // item of each group supplies the ids and names, and every item in the group adds
                // its test cell tag.
                var executionsGroupedByCellGroup = executions
                    .Where(i => !i.IsFinishedInAnyWay).GroupBy(i => i.ExperimentCellGroupId);
                foreach (var group in executionsGroupedByCellGroup) {
                    var execution = group.First();
                    experimentScriptInfoDto.LiveUpdate = new ScriptLiveUpdateInformationDto {
                        ExperimentCellGroupId = execution.ExperimentCellGroupId,
                        ExperimentId = execution.ExperimentId,
                        ExperimentInitialName = execution.ExperimentInitialName,
                        ExperimentCellGroupInitialName = execution.ExperimentCellGroupInitialName,
                        TestCells = group.Select(i => new ScriptLiveUpdateInformationCellDto(i.TestCellTag)).ToArray()
                    };
                }
            }
        }

        return new ScriptDto {
            Id = script.Id,
            Version = script.Version,
            Name = script.Name,
            Description = script.Description,
            Content = script.Content,
            Target = script.Target,
            ExperimentScriptInfo = experimentScriptInfoDto,
            IsReadOnly = script.Target switch {
                ExperimentScriptTarget => experiment?.IsOpen == false,
                MasterDataScriptTarget => script.IsBuiltin,
                _ => false
            },
            IsBuiltin = script.IsBuiltin
        };
    }

    public static ScriptListItemDto ToListItemDto(this Script script) {
        return new ScriptListItemDto {
            Id = script.Id,
            Name = script.Name,
            Description = script.Description,
            Target = script.Target,
            ScriptType = script.Content.ToType().ToDto(),
            IsBuiltin = script.IsBuiltin
        };
    }

    /// <summary>
    /// Each known value maps to the one with the same name. Any other value, such as an undefined
    /// number cast to the enum, throws NotSupportedException with that value's text.
    /// </summary>
    public static ScriptTypeDto ToDto(this ScriptType script) => script switch {
        ScriptType.Unknown => ScriptTypeDto.Unknown,
        ScriptType.Lua => ScriptTypeDto.Lua,
        ScriptType.Composer => ScriptTypeDto.Composer,
        ScriptType.Specialized => ScriptTypeDto.Specialized,
        _ => throw new NotSupportedException(script.ToString())
    };

    /// <summary>
    /// This is the reverse of the mapping above and throws in the same way.
    /// </summary>
    public static ScriptType ToModel(this ScriptTypeDto script) => script switch {
        ScriptTypeDto.Unknown => ScriptType.Unknown,
        ScriptTypeDto.Lua => ScriptType.Lua,
        ScriptTypeDto.Composer => ScriptType.Composer,
        ScriptTypeDto.Specialized => ScriptType.Specialized,
        _ => throw new NotSupportedException(script.ToString())
    };
}
