/*
 * Validates a restart command for script executions. The id list must not be empty, and each
 * restart context placed in the validation context data must be startable. Each execution that is
 * not startable adds its own failure.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Measurements.Contract.Outputs;
using SollaRix.Server.Utils.Common;
using SollaRix.Server.Utils.Server;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;
using System.Reactive.Linq;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.ScriptExecutions;

namespace SollaRix.Server.Domain.Measurements.ScriptExecutions;

public class RestartScriptExecutionsCommandValidator : ContextAbstractValidator<RestartScriptExecutionsCommand, DynamicValidationContext>
{
    public RestartScriptExecutionsCommandValidator()
    {
        RuleFor(x => x.ScriptExecutionIds)
            .NotEmpty()
            .CustomAsync(BeStartableAsync);
    }

    private Task BeStartableAsync(Guid[] arg1, ValidationContext<RestartScriptExecutionsCommand> context, CancellationToken arg3)
    {
        // The restart context list must be in the context data before validation runs. If it is
        // missing, validation throws instead of reporting a failure.
        var restartContextDtos = context.GetFromContextData<List<ScriptExecutionRestartContextDto>>() ?? throw new Exception("No ScriptExecutionRestartContextDto found in context.");
        foreach (var restartContextDto in restartContextDtos)
        {
            if (!restartContextDto.IsStartable)
            {
                // The failure is recorded under the id list's property path and names the
                // execution by its id.
                context.AddFailure(context.PropertyPath, $"Script Execution {restartContextDto.ScriptExecutionId} is not in a state that can be restarted.");
            }
        }

        // No work awaits here, so a completed task meets the async rule signature.
        return Task.CompletedTask;
    }
}
