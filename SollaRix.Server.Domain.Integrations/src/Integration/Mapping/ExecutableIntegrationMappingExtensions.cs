/*
 * Maps an executable script to its integration DTO. Experiment, group, script and test-cell ids
 * are wrapped as IdRef values next to their names, and the script can be started only when a
 * channel is assigned and the test cell was not freed early.
 */
using SollaRix.Server.Domain.Integrations.Contract.Dtos;
using SollaRix.Server.Domain.Integrations.Contract.References;
using SollaRix.Server.Domain.Measurements.Executables;

namespace SollaRix.Server.Domain.Integrations.Integration.Mapping;

public static class ExecutableIntegrationMappingExtensions
{
    extension(ExecutableScript executable)
    {
        public IntegrationExecutableDto ToIntegrationDto()
        {
            // IsStartable needs both a channel and a cell that was not freed early. With no
            // channel, ControllerName and ChannelName come out null and the script is reported as
            // not startable.
            return new IntegrationExecutableDto
            {
                ExperimentRef = new IdRef{Value = executable.Experiment.ExperimentId},
                ExperimentName = executable.Experiment.ExperimentName,
                GroupRef = new IdRef{Value = executable.Experiment.ExperimentCellGroupId},
                GroupName = executable.Experiment.ExperimentCellGroupName,
                ScriptRef = new IdRef{Value = executable.Script.ScriptId},
                ScriptName = executable.Script.ScriptName,
                TestCellRef = new IdRef{Value = executable.TestCell.Reference.TestCellId},
                TestCellTag = executable.TestCell.Reference.CellTag,
                IsStartable = executable.Channel is not null && !executable.TestCell.FreedEarly,
                ControllerName = executable.Channel?.ControllerName,
                ChannelName = executable.Channel?.ChannelName,
            };
        }
    }
}
