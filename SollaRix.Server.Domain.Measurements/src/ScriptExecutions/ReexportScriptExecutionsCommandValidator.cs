/*
 * Validates a re-export command before it runs. The only rule is on the list of run ids, so the
 * ids themselves are not checked here.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Utils.Server.Validation;
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Measurements.Contract.Outputs;
using SollaRix.Server.Utils.Common;
using SollaRix.Server.Utils.Server;
using FluentValidation;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Models;


namespace SollaRix.Server.Domain.Measurements.ScriptExecutions;

public class ReexportScriptExecutionsCommandValidator : ContextAbstractValidator<ReexportScriptExecutionsCommand, DynamicValidationContext>
{
    public ReexportScriptExecutionsCommandValidator()
    {
        // At least one run id is required; a null or empty array fails validation.
        RuleFor(x => x.ScriptExecutionIds)
            .NotEmpty();
    }
}
