/*
 * Checks that a command's ScriptId is set and refers to a Script that exists in the read model.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Scripts;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using FluentValidation;
using System;
using System.Linq;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ChangeCustomScripts.Validators.Components;

public class ScriptId<T> : ValidatorBase<T>
    where T : IScriptId
{
    public ScriptId(IReadModelReader<Script> scriptReader)
    {
        RuleFor(item => item.ScriptId).NotEmpty().BuildWithError();

        // The read-model lookup runs only for a non-empty id. An empty Guid is already reported by
        // NotEmpty above.
        When(item => item.ScriptId != default(Guid), () =>
        {
            // All scripts from Get() are scanned for a matching ResponseId. If more than one
            // script has the same id, SingleOrDefault throws instead of returning a result.
            RuleFor(item => item.ScriptId).Must(scriptId => scriptReader.Get().SingleOrDefault(item => item.ResponseId == scriptId) != null)
                .WithName("CustomScript")
                .WithMessage("ScriptId does not exist.")
                .BuildWithError();
        });
    }
}
