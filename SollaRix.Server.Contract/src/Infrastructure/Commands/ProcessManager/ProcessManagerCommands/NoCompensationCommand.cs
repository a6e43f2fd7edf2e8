/*
 * A command and handler pair whose handling always returns a successful result with no validation
 * results and version 0, so a step can use it as a compensation that does nothing.
 */
namespace SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager.ProcessManagerCommands;

public class NoCompensationCommand : CommandBase
{
}

public class NoCompensationHandler : IHandleCommand<NoCompensationCommand>
{
    public Task<CommandResult> HandleAsync(NoCompensationCommand command)
    {
        var result = new Func<CommandResult>(() => new CommandResult
        {
            IsSuccessful = true,
            ValidationResults = new List<ValidationResult>(),
            VersionNumber = 0
        });
        return Task.FromResult(result());
    }
}
