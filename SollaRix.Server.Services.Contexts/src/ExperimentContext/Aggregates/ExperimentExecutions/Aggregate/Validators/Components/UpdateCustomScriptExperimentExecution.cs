/*
 * Reusable rule set that requires a custom script body and a custom script hash to both be
 * present.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate.Validators.Components
{
    public class UpdateCustomScriptExperimentExecution<T> : ValidatorBase<T> where T : IUpdateCustomScriptExperimentExecution
    {
        public UpdateCustomScriptExperimentExecution()
        {
            // In FluentValidation, NotEmpty fails on null, on an empty or whitespace string and on
            // an empty collection, so a zero-length body is rejected.
            RuleFor(item => item.CustomScriptBody).NotEmpty().BuildWithError();
            // The hash is only checked for presence; nothing here compares it with the body.
            RuleFor(item => item.CustomScriptHash).NotEmpty().BuildWithError();
        }
    }
}
