/*
 * Validates RenameScript only through the ScriptName component, so the new name must be non-null,
 * non-empty and 2 to 255 characters.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators;

public class RenameScriptValidator : CommandValidator<RenameScript>
{
    public RenameScriptValidator() => Include(new ScriptName<RenameScript>());
}
