using FluentValidation;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Handlers;

/// <summary>
/// Runs the command's validators (CommandValidator&lt;T&gt;, found by CommonModule's assembly scan)
/// before the handler. A command with an error finding never reaches the handler; a command
/// without any validator stays unvalidated, which the aggregate refuses ("App_1").
/// </summary>
public class CommandHandlerValidationDecorator<T> : IHandleCommand<T> where T : ICommand
{
    private readonly IHandleCommand<T> _inner;
    private readonly IEnumerable<IValidator<T>> _validators;
    private readonly ILogger<CommandHandlerValidationDecorator<T>> _logger;

    public CommandHandlerValidationDecorator(IHandleCommand<T> inner, IEnumerable<IValidator<T>> validators,
        ILogger<CommandHandlerValidationDecorator<T>> logger)
    {
        _inner = inner;
        _validators = validators;
        _logger = logger;
    }

    public async Task<CommandResult> HandleAsync(T command)
    {
        var valid = true;
        foreach (var validator in _validators)
        {
            if (validator is CommandValidator<T> commandValidator)
            {
                valid &= await commandValidator.ValidateCommandAsync(command).ConfigureAwait(false);
                continue;
            }

            var result = await validator.ValidateAsync(command).ConfigureAwait(false);
            var findings = result.Errors.Select(failure => failure.ToValidationResult()).ToList();
            command.ValidationResult = command.ValidationResult.Concat(findings).ToList();
            command.IsValidated = true;
            valid &= findings.All(item => item.Severity != ValidationErrorEnumeration.Error);
        }

        return valid
            ? await _inner.HandleAsync(command).ConfigureAwait(false)
            : command.ToUnsuccessfulCommandResult(_logger);
    }
}
