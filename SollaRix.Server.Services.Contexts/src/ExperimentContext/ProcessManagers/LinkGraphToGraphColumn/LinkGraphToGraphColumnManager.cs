/*
 * Creates a graph and attaches it to a graph column as two ordered steps of a process manager. The
 * incoming command is rejected first if its validation holds any error. Otherwise CreateGraph and
 * AddGraph commands are built from its fields and run in that order, both with command
 * concurrency. The method returns the last finished step's result on success, or the result of the
 * first step whose result is missing or unsuccessful.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager;
using SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager.Builder;
using SollaRix.Server.Contract.Notification.Graph;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.LinkGraphToGraphColumn
{
    public class LinkGraphToGraphColumnManager : IHandleCommand<CreateAndLinkToGraphColumn>
    {
        private readonly ILogger _logger;
        private readonly IAggregateRepository _repository;
        private readonly IHandleCommand<AddGraph> _addGraphHandler;
        private readonly IHandleCommand<CreateGraph> _createGraphHandler;


        public LinkGraphToGraphColumnManager(IAggregateRepository repository, IHandleCommand<AddGraph> addGraphHandler, IHandleCommand<CreateGraph> createGraphHandler, ILogger<LinkGraphToGraphColumnManager> logger)
        {
            _logger = logger;
            _repository = repository;
            _addGraphHandler = addGraphHandler;
            _createGraphHandler = createGraphHandler;
        }

        public async Task<CommandResult> HandleAsync(CreateAndLinkToGraphColumn command)
        {
            // Only Error severity blocks here; warnings let the process run.
            if (command.ValidationResult.Any(item => item.Severity == ValidationErrorEnumeration.Error))
            {
                return command.ToUnsuccessfulCommandResult(_logger);
            }


            var processManagerBuilder = new ProcessManagerBuilder(_logger, _repository);

            // The new graph takes GraphId as its own id and records the column's AggregateId as
            // GraphColumnId, marking it as a graph-column graph.
            var createGraphCommand = command.ToCommand<CreateGraph>(this);
            createGraphCommand.AggregateId = command.GraphId;
            createGraphCommand.IsValidated = true;
            createGraphCommand.Name = command.Name;
            createGraphCommand.IsGraphColumnGraph = true;
            createGraphCommand.GraphColumnId = command.AggregateId;
            createGraphCommand.ScriptId = command.ScriptId;
            createGraphCommand.VersionNumber = command.VersionNumber;
            createGraphCommand.IgnoreConcurrency = true;

            // Neither step declares a compensation, so nothing is registered to undo CreateGraph
            // when AddGraph fails.
            processManagerBuilder.CreateStep()
                .ChangeBy(_createGraphHandler)
                .Using(createGraphCommand)
                .ExecuteWithCommandConcurrency()
                .NoCompensation()
                .AddToProcessManager();

            // AddGraph targets the column aggregate and repeats Name; being added second, its
            // result is the one returned on success.
            processManagerBuilder.CreateStep()
                .ChangeBy(_addGraphHandler)
                .Using(new AddGraph()
                {
                    AggregateId = command.AggregateId,
                    ExperimentId = command.ExperimentId,
                    GraphId = command.GraphId,
                    IsValidated = true,
                    Name = command.Name,
                    LayoutSettings = command.LayoutSettings,
                    CanOpenSettingsWhenAdded = command.CanOpenSettingsWhenAdded,
                    VersionNumber = command.VersionNumber,
                    IgnoreConcurrency = true
                })
                .ExecuteWithCommandConcurrency()
                .NoCompensation()
                .AddToProcessManager();

            var processManager = processManagerBuilder.Build();


            // The step list is copied before running, so the failure lookup below scans the steps
            // in the order they were added.
            var steps = processManager.StepsToRun.ToList();
            await processManager.RunAsync().ConfigureAwait(false);

            // On success the caller gets the AddGraph result; otherwise the result of the first
            // step that did not succeed, which holds the failure.
            return processManager.Currentstate == ProcessManagerStateMachineStates.Sucessful
                ? processManager.StepsFinished.Last().Change.Result
                : steps.First(step => step.Change.Result?.IsSuccessful != true).Change.Result;
        }
    }
}
