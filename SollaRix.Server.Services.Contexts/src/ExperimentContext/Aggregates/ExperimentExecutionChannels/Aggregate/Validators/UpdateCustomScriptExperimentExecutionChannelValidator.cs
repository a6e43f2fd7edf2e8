/*
 * Validator for the UpdateCustomScriptExperimentExecutionChannel command that builds all of its
 * rules by including five component rule sets, for the composer, channel, device, cell group and
 * experiment ids. Include merges each component's rules into this validator, so the command fails
 * validation when any of those ids is null or equal to its empty value, and a change to a
 * component's rules changes this validator too.
 */
using FluentValidation;
using MediatR;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;


namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators
{
    public class UpdateCustomScriptExperimentExecutionChannelValidator : Contract.Infrastructure.Commands.CommandValidator<UpdateCustomScriptExperimentExecutionChannel>
    {
        public UpdateCustomScriptExperimentExecutionChannelValidator()
        {
            Include(new ComposerId<UpdateCustomScriptExperimentExecutionChannel>());
            Include(new ChannelId<UpdateCustomScriptExperimentExecutionChannel>());
            Include(new DeviceId<UpdateCustomScriptExperimentExecutionChannel>());
            Include(new CellGroupId<UpdateCustomScriptExperimentExecutionChannel>());
            Include(new ExperimentId<UpdateCustomScriptExperimentExecutionChannel>());
        }
    }
}
