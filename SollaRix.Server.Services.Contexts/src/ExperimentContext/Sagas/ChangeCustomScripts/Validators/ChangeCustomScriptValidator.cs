/*
 * Validates ChangeCustomScriptCommand with two rule sets. The first checks that the script id is
 * non-empty and matches an existing Script read model. The second checks that the custom script
 * body and its hash are present and consistent.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Scripts;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ChangeCustomScripts.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ChangeCustomScripts.Validators;

public class ChangeCustomScriptValidator : CommandValidator<ChangeCustomScriptCommand>
{
    public ChangeCustomScriptValidator(IReadModelReader<Script> scriptReader)
    {
        Include(new ScriptId<ChangeCustomScriptCommand>(scriptReader));
        Include(new ChangeCustomScript<ChangeCustomScriptCommand>());
    }
}
