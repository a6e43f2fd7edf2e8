/*
 * Maps an experiment to its integration DTO, building one group entry per experiment group. Each
 * group lists its cells, whose channel and temperature controller are looked up by test-cell tag
 * in the supplied channel dictionary. The same script list, ordered by target position, is
 * attached to every group. The start temperature of each script is mapped through the nested
 * extension, which converts its wait time from minutes to seconds.
 */
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.Experiments.Definition.Cross;
using SollaRix.Server.Domain.Experiments.Definition.Models;
using SollaRix.Server.Domain.Experiments.Execution.ExecutionControl;
using SollaRix.Server.Domain.Integrations.Contract.Dtos;
using SollaRix.Server.Domain.Integrations.Contract.References;
using ExperimentScriptExecution = SollaRix.Server.Domain.Experiments.Execution.ExecutionControl.ExperimentScriptExecution;

namespace SollaRix.Server.Domain.Integrations.Integration.Mapping;

public static class ExperimentIntegrationMappingExtensions
{
    extension(Experiment experiment)
    {
        // The whole result is built in one object initializer, so any exception thrown while
        // mapping a group, cell or script aborts the mapping with no partial DTO.
        public IntegrationExperimentDto ToIntegrationDto(IScript[] scripts, ExperimentTestCell[] testCells, IDictionary<string, ChannelReferenceDto> channels, ExperimentScriptExecution[] executions, ExperimentTemperatureController[] temperatureControllers)
        {
            // An extension receiver can be null, so the check is made explicitly before any member
            // is read.
            ArgumentNullException.ThrowIfNull(experiment);
            
            return new IntegrationExperimentDto
            {
                Id = experiment.Id,
                Ref = new IdRef {Value = experiment.Id},
                Name = experiment.Name,
                Description = experiment.Description,
                Groups =
                [
                    ..experiment.Groups.Select(g => new IntegrationGroupDto
                    {
                        Id = g.Id,
                        Ref = new IdRef {Value = g.Id},
                        Name = g.Name,
                        Description = g.Description,
                        TestCells =
                        [
                            ..g.Cells.Select(c => new IntegrationExperimentTestCellDto
                            {
                                TestCellId = c.TestCellId,
                                CellBuild = c.TestCellBuild,
                                Channel = GetChannelDto(channels, c),
                                TemperatureController = GetTemperatureControllerDto(channels, c),
                            })
                        ],
                        Scripts =
                        [
                            ..scripts
                                .OrderBy(i => i.Target.AsExperimentTarget().Position)
                                .Select(s => new IntegrationExperimentScriptDto
                                {
                                    Ref = new IdRef {Value = s.Id},
                                    Name = s.Name,
                                    Type = s.Content.ToType() switch
                                    {
                                        ScriptType.Composer => IntegrationScriptType.Composer,
                                        ScriptType.Lua => IntegrationScriptType.Lua,
                                        _ => throw new NotSupportedException($"Unsupported script type: {s.Content.ToType()}"),
                                    },
                                    Description = s.Description,
                                    Temperature = s.Target.AsExperimentTarget().StartTemperature?.ToIntegrationDto(),
                                }),
                        ],
                    }),
                ],
            };
        }
    }

    /// <summary>
    /// Returns null in two cases: the cell's tag has no entry in the channel dictionary, or the
    /// matching channel has no temperature controller. Otherwise it copies the controller's id and
    /// name.
    /// </summary>
    private static IntegrationTemperatureControllerDto? GetTemperatureControllerDto(IDictionary<string, ChannelReferenceDto> channels, TestCellReference testCellReference)
    {
        if (!channels.TryGetValue(testCellReference.TestCellTag, out var channelReferenceDto) || channelReferenceDto.TemperatureController is not {} temperatureControllerReference)
        {
            return null;
        }

        return new IntegrationTemperatureControllerDto
        {
            TemperatureControllerId = temperatureControllerReference.TemperatureControllerId,
            TemperatureControllerName = temperatureControllerReference.TemperatureControllerName,
        };
    }

    /// <summary>
    /// Returns the channel selected for a test-cell reference.
    /// </summary>
    /// <param name="channels">The channels keyed by test-cell tag.</param>
    /// <param name="testCellReference">The test-cell reference being exposed.</param>
    private static IntegrationChannelDto? GetChannelDto(IDictionary<string, ChannelReferenceDto> channels, TestCellReference testCellReference)
    {
        // A tag missing from the dictionary means the cell has no channel, so null is returned
        // rather than an error.
        if (channels.TryGetValue(testCellReference.TestCellTag, out var channel))
        {
            return new IntegrationChannelDto
            {
                ChannelId = channel.ChannelId,
                ControllerId = channel.ControllerId,
            };
        }

        return null;
    }
    
    extension(ExperimentScriptStartTemperature temperature)
    {
        // The wait time is converted from minutes to seconds, so a wait of 5 minutes becomes
        // WaitSeconds = 300.
        public IntegrationInitialScriptTemperatureDto ToIntegrationDto()
        {
            return new IntegrationInitialScriptTemperatureDto
            {
                TemperatureCelsius = temperature.Temperature,
                WaitSeconds = temperature.WaitInMinutes * 60,
            };
        }
    }
}
