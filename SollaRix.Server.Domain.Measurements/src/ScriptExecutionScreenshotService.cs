/*
 * Handles a save-screenshot command by validating it, loading the referenced script execution and
 * passing the screenshot to the output manager. Every step uses the command's transaction. A
 * validation error or a missing execution ends the handler before anything is sent on.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Measurements.Contract.Outputs;
using SollaRix.Server.Domain.Measurements.Exports;
using SollaRix.Server.Domain.Measurements.Validators;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Measurements;

public class ScriptExecutionScreenshotService:
    ICommandHandler<SaveScreenshotCommand>
{
    private readonly ITransactionFactory _transactionFactory;
    private readonly IScriptExecutionRepository _scriptExecutionRepository;
    private readonly OutputManager _outputManager;
    private readonly SaveScreenshotCommandValidatorCollection _validator;

    public ScriptExecutionScreenshotService(
        ITransactionFactory transactionFactory,
        IScriptExecutionRepository scriptExecutionRepository,
        OutputManager outputManager,
        SaveScreenshotCommandValidatorCollection saveScreenshotCommandValidators)
    {
        _transactionFactory = transactionFactory;
        _scriptExecutionRepository = scriptExecutionRepository;
        _outputManager = outputManager;
        _validator = saveScreenshotCommandValidators;
    }

    public async Task<Commands.Contract.ICommandResult> HandleAsync(
        CommandContext<SaveScreenshotCommand> context)
    {
        var request = context.Command;
        var transaction = context.Transaction;

        // Validators get the command's transaction, so their checks see the same database state as
        // the load below.
        var validationResult = await _validator
            .ValidateAsync(request, [transaction], context.CancellationToken)
            .ConfigureAwait(false);
        // Errors throw and end handling here. Warnings are collected on the context, and handling
        // goes on.
        context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

        var scriptExecution = await _scriptExecutionRepository
            .LoadAsync(request.ScriptExecutionId, transaction)
            .ConfigureAwait(false);
        // A null result from the repository becomes a not-found error naming the requested id.
        scriptExecution.ThrowNotFoundForIdIfNull(request.ScriptExecutionId);
        
        // The screenshot's name and Base64 text are passed on unchanged, together with the loaded
        // execution.
        await _outputManager.TellAsync(new OutputManager.WriteScreenshot(
            scriptExecution,
            request.Name,
            request.Base64)).ConfigureAwait(false);

        // Ok is returned once the message has been handed to the output manager.
        return CommandResult.Ok();
    }
}
