/*
 * Handles AddGraphToMeasurement by rejecting it when its validation result holds an Error-severity
 * entry, and otherwise copying its graph id, name, version number and aggregate id into an
 * AddGraph command. That command is the single step of a process manager built from the logger and
 * repository, run with command concurrency and no compensation. The caller gets the step's own
 * CommandResult back, whether the run succeeded or failed.
 */
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager.Builder;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands;
using SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager;
using Microsoft.Extensions.Logging;
using System.Linq;
using System.Threading.Tasks;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.AddGraphToMeasurement;

/// <summary>
/// Runs AddGraph as a one-step process manager, so the graph is added under command concurrency and
/// needs no compensation.
/// </summary>
public class AddGraphToMeasurementManager : IHandleCommand<AddGraphToMeasurement>
{
    private readonly IHandleCommand<AddGraph> _addGraphHandler;
    private readonly ILogger _logger;
    private readonly IAggregateRepository _repository;

    public AddGraphToMeasurementManager(
        ILogger<AddGraphToMeasurementManager> logger,
        IAggregateRepository repository,
        IHandleCommand<AddGraph> addGraphHandler)
    {
        _logger = logger; 
        _repository = repository;
        _addGraphHandler = addGraphHandler;
    }

    public async Task<CommandResult> HandleAsync(AddGraphToMeasurement command)
    {
        // Warnings do not stop the command; only an Error entry returns the unsuccessful result,
        // before any process manager is built.
        if (command.ValidationResult.Any(item =>
                item.Severity == ValidationErrorEnumeration.Error))
        {
            return command.ToUnsuccessfulCommandResult(_logger);
        }  

        var processManagerBuilder = new ProcessManagerBuilder(
            _logger,
            _repository
        );

        var addGraph = command.ToCommand<AddGraph>(this);

        addGraph.GraphId = command.GraphId;
        addGraph.Name = command.Name;

        addGraph.VersionNumber = command.VersionNumber;
        addGraph.AggregateId = command.AggregateId;

        processManagerBuilder.CreateStep()
            .ChangeBy(_addGraphHandler)
            .Using(addGraph)
            .ExecuteWithCommandConcurrency()
            .NoCompensation()
            .AddToProcessManager();

        var processManager = processManagerBuilder.Build();

        // The run dequeues its steps, so they are kept here: on failure the result is that of the
        // first step that did not succeed.
        var steps = processManager.StepsToRun.ToList();
        await processManager.RunAsync().ConfigureAwait(false);

        // With one step, success returns the AddGraph result as the last finished step. On
        // failure, a null Result counts as not successful because of the != true test, and First
        // throws if every kept step reports success.
        return processManager.Currentstate == ProcessManagerStateMachineStates.Sucessful
            ? processManager.StepsFinished.Last().Change.Result
            : steps.First(step => step.Change.Result?.IsSuccessful != true).Change.Result;
    }
}
