/*
 * Handles AddGraphToGraphColumn as a two-step process: it duplicates the source graph under the
 * destination id, then adds that new graph to the target column. ProcessManagerBuilder assembles
 * the steps. The duplicate step is paired with a DeleteGraph compensation aimed at the destination
 * graph, while the add step has none. After the run, success returns the last finished step's
 * result, and failure returns the result of the first step that did not succeed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Graphs;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager;
using SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager.Builder;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateGraphs;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.AddGraphtoGraphColumn;

public class AddGraphToGraphColumnManager : IHandleCommand<AddGraphToGraphColumn>
{
    private readonly IHandleCommand<AddGraph>         _addGraphHandler;
    private readonly IHandleCommand<DeleteGraph>      _deleteGraphHandler;
    private readonly IHandleCommand<DuplicateGraph>   _duplicateHandler;
    private readonly IReadModelReader<Graph> _graphReader;
    private readonly ILogger                          _logger;
    private readonly IAggregateRepository             _repository;

    /// <summary>
    /// The logger and repository are passed on to the builder, while the three handlers execute the
    /// step commands.
    /// </summary>
    public AddGraphToGraphColumnManager(ILogger<AddGraphToGraphColumnManager> logger, IAggregateRepository repository, IHandleCommand<AddGraph> addGraphHandler,
                                        IHandleCommand<DuplicateGraph> duplicateHandler,IHandleCommand<DeleteGraph> deleteGraphHandler, IReadModelReader<Graph> graphReader)
    {
        _logger             = logger;
        _repository         = repository;
        _addGraphHandler    = addGraphHandler;
        _duplicateHandler   = duplicateHandler;
        _deleteGraphHandler = deleteGraphHandler;
        _graphReader        = graphReader;
    }


    public async Task<CommandResult> HandleAsync(AddGraphToGraphColumn command)
    {
        // Only Error severity stops the command here; any other severity lets it proceed to
        // building the steps.
        if (command.ValidationResult.Any(item => item.Severity == ValidationErrorEnumeration.Error))
            // if fails, don't start the manager
            return command.ToUnsuccessfulCommandResult(_logger);

        // The source graph's name is reused for the new graph. If no match is found the name stays
        // empty, and SingleOrDefault throws if two graphs share that response id.
        var graph = _graphReader.Get().SingleOrDefault(item => item.ResponseId == command.SourceGraphId);
        var name  = string.Empty;
        if (graph != null) name = graph.Name;


        var builder = new ProcessManagerBuilder(_logger, _repository);

        // Step one must come first, because step two adds the graph it creates. Its compensation
        // deletes DestinationGraphId and passes the column id as GraphColumnId. Both commands are
        // pre-marked validated with empty results and ignore concurrency.
        builder.CreateStep()
               .ChangeBy(_duplicateHandler)
               .Using(new DuplicateGraph
               {
                          AggregateId          = command.SourceGraphId,
                          IsValidated          = true,
                          ValidationResult     = new List<ValidationResult>(),
                          DuplicateGraphId     = command.DestinationGraphId,
                          IgnoreConcurrency =true
                         
               })
               .ExecuteWithNoConcurreny()
               .CompensatedBy(_deleteGraphHandler)
               .Using(new DeleteGraph
                        {
                            AggregateId                = command.DestinationGraphId,
                            GraphColumnId = command.AggregateId,
                            IsValidated                = true,
                            ValidationResult           = new List<ValidationResult>(),
                            IgnoreConcurrency =true
                        })
               .ExecuteWithNoConcurreny().AddToProcessManager();

        // Unlike step one, this step runs with command concurrency, using the command's
        // VersionNumber, and has no compensation.
        builder.CreateStep()
               .ChangeBy(_addGraphHandler)
               .Using(new AddGraph
                        {
                            AggregateId         = command.AggregateId,
                            ExperimentId        = command.ExperimentId,
                            GraphId             = command.DestinationGraphId,
                            IsValidated         = true,
                            Name                = name,
                            VersionNumber       = command.VersionNumber,
                            IgnoreConcurrency   = true
                        })
               .ExecuteWithCommandConcurrency().NoCompensation().AddToProcessManager();


        var processManager = builder.Build();

        // The run dequeues its steps, so they are kept here: on failure the result is that of the
        // first step that did not succeed.
        var steps = processManager.StepsToRun.ToList();
        await processManager.RunAsync().ConfigureAwait(false);

        // For example, if duplication succeeds but the add fails, the add step's result is
        // returned. If duplication fails, its own result is returned. A step with a null result
        // counts as not successful.
        return processManager.Currentstate == ProcessManagerStateMachineStates.Sucessful
                   ? processManager.StepsFinished.Last().Change.Result
                   : steps.First(step => step.Change.Result?.IsSuccessful != true).Change.Result;
    }
}
