/*
 * Rejects a new name for a script that already has executions. The command and a command executor
 * come from the validation context, the stored script is loaded by the command's ScriptId, and a
 * mismatch between stored and proposed name is reported at the current property path.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Common.Contract.Scripts.Dtos;
using SollaRix.Server.Domain.Scripts.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;

namespace SollaRix.Server.Domain.Scripts.Scripts.Validators;

public static class ScriptExperimentTargetValidationHelper
{
    public static async Task ExecutedScriptMayNotChangeNameAsync(string name, ValidationContext<CreateOrUpdateScriptCommand> context, CancellationToken cancellationToken)
    {
        var command = context.GetAncestorWithValueType<CreateOrUpdateScriptCommand>() ?? throw new ArgumentNullException("CreateOrUpdateScriptCommand expected");
        var commandExecutor = context.GetFromContextData<ICommandExecutor>();
        // A command without ScriptId queries Guid.Empty; when no script comes back, the check is
        // skipped.
        var currentScript = await commandExecutor.ExecuteQueryAsync<GetScriptQuery, SingleResult<ScriptDto>>(new GetScriptQuery
        {
            ScriptId = command.ScriptId ?? Guid.Empty
        }, cancellationToken).ConfigureAwait(false);
        var script = currentScript.Result;
        // Example: stored name Alpha with executions and proposed Beta fails; keeping Alpha, or
        // having no executions, passes.
        if (script != null && script.ExperimentScriptInfo is { HasExecutions: true } && currentScript.Result.Name != name)
        {
            context.AddFailure(context.PropertyPath, $"The name {currentScript.Result.Name} must be unchanged after scripts were executed.");
        }
    }
}
