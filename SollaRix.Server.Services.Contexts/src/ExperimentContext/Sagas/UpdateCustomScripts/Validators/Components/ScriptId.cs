/*
 * Reports an error when ScriptId is Guid.Empty, for any type that exposes it through IScriptId.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UpdateCustomScripts.Validators.Components;

public class ScriptId<T> : ValidatorBase<T>
    where T: IScriptId {
    public ScriptId() {
        RuleFor(item => item.ScriptId).NotEmpty().BuildWithError();
    }
}
