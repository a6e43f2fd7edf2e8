/*
 * Reusable rule set for IUpdateCustomScriptExperimentExecutionChannel types; NotEmpty rejects a
 * CustomScriptHash that is null or its type's default, or an empty or whitespace-only string if it
 * is a string.
 */
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components
{
    public class UpdateCustomScriptExperimentExecutionChannel<T> : ValidatorBase<T> where T : IUpdateCustomScriptExperimentExecutionChannel
    {
        public UpdateCustomScriptExperimentExecutionChannel()
        {
            this.RuleFor(item => item.CustomScriptHash).NotEmpty().BuildWithError();
            this.RuleFor(item => item.CustomScriptHash).NotEmpty().BuildWithError();
        }
    }
}
