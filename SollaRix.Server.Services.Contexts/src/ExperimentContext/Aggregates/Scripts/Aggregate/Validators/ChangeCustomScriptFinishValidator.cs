/*
 * Registers a validator for ChangeCustomScriptFinish that adds no rules, so only what the
 * CommandValidator base applies is checked.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators
{
    public class ChangeCustomScriptFinishValidator : CommandValidator<ChangeCustomScriptFinish>
    {
        public ChangeCustomScriptFinishValidator()
        {
        }
    }
}
