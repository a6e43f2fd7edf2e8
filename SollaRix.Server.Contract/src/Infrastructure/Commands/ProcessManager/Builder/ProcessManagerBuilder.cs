using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager.Builder;

/// <summary>
/// Main builder class for creating the final process manager.
/// Process manager elements are added to it.
/// The state machine and chain on commmands are build within the code.
/// </summary>
public class ProcessManagerBuilder
{
    private readonly ILogger _logger;
    private readonly ProcessManager _processManager;
    private readonly IAggregateRepository _repository;

    public ProcessManagerBuilder(ILogger logger, IAggregateRepository repository)
    {
        _logger = logger;
        _repository = repository;
        _processManager = new ProcessManager();
    }

    public ProcessManagerStepBuilder CreateStep()
    {
        // Hands in this builder so the step builder can add its finished step back here.
        return new ProcessManagerStepBuilder(_logger, _repository, this);
    }

    public void Add(ProcessManagerStep step)
    {
        _processManager.AddStep(step);
    }

    /// <summary>
    /// Returns the same instance every time, so steps added after Build still land in the returned
    /// manager.
    /// </summary>
    public ProcessManager Build()
    {
        return _processManager;
    }
}
