/*
 * Validates ChangeScriptDescription commands using only the rules of the shared ScriptDescription
 * component; the aggregate adds no further description checks.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators
{
    public class ChangeScriptDescriptionValidator : CommandValidator<ChangeScriptDescription>
    {
        public ChangeScriptDescriptionValidator()
        {
            Include(new ScriptDescription<ChangeScriptDescription>());
        }
    }
}
