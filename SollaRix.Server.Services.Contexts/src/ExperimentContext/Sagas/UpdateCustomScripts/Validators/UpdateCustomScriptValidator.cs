/*
 * Builds the validator for UpdateCustomScriptCommand by combining the cell group, composer and
 * script id checks with the UpdateCustomScript rules. Every included validator's rules run against
 * the same command.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UpdateCustomScripts.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UpdateCustomScripts.Validators;

public class UpdateCustomScriptValidator : CommandValidator<UpdateCustomScriptCommand>
{
    public UpdateCustomScriptValidator() {
        Include(new CellGroupId<UpdateCustomScriptCommand>());
        Include(new ComposerId<UpdateCustomScriptCommand>());
        Include(new UpdateCustomScript<UpdateCustomScriptCommand>());
        Include(new ScriptId<UpdateCustomScriptCommand>());
    }
}
