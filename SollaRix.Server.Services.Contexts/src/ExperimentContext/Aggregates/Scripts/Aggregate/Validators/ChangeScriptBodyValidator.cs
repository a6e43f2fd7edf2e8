/*
 * Validates ChangeScriptBody commands with the shared ScriptBody and ScriptHash components.
 * Protection and hash matching are checked later in the aggregate, against its snapshot.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators
{
    public class ChangeScriptBodyValidator : CommandValidator<ChangeScriptBody>
    {
        public ChangeScriptBodyValidator()
        {
            Include(new ScriptBody<ChangeScriptBody>());
            Include(new ScriptHash<ChangeScriptBody>());
        }
    }
}
