/*
 * Fluent builder that wraps one command and its handler into a change or compensation process
 * manager command. Call Using to set the command, then one of the Execute methods. That method
 * fixes how the version number is resolved, builds the wrapper, hands it to the step through the
 * callback and returns the step builder for further chaining.
 */
using SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager.ProcessManagerCommands;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager.Builder
{
    public class ProcessManagerCommandBuilder<T> where T : ICommand
    {
        private readonly Action<IProcessManagerCommand> _addCommand;
        private readonly IHandleCommand<T> _commandhandler;
        private readonly ProcessManagerCommandType _commandType;
        private readonly ILogger _logger;
        private readonly IAggregateRepository _repository;
        private readonly ProcessManagerStepBuilder _stepBuilder;
        private T _command;
        private ProcessManagerVersionNumberResolver _commandVersionNumberResolver;

        public ProcessManagerCommandBuilder(ProcessManagerStepBuilder stepBuilder, ILogger logger,
            IAggregateRepository repository, Action<IProcessManagerCommand> addCommand, IHandleCommand<T> commandhandler, ProcessManagerCommandType commandType)
        {
            _stepBuilder = stepBuilder;
            _logger = logger;
            _repository = repository;
            _addCommand = addCommand;
            _commandhandler = commandhandler;
            _commandType = commandType;
        }

        /// <summary>
        /// Must be called before an Execute method, because BuildCommand reads _command at that
        /// moment; without it the wrapper receives default(T).
        /// </summary>
        public ProcessManagerCommandBuilder<T> Using(T command)
        {
            _command = command;
            return this;
        }

        /// <summary>
        /// Selects CommandVersionNumber as the resolver, whereas ExecuteWithNoConcurreny selects
        /// the resolver that queries the event store.
        /// </summary>
        public ProcessManagerStepBuilder ExecuteWithCommandConcurrency()
        {
            _commandVersionNumberResolver = ProcessManagerVersionNumberResolver.CommandVersionNumber;
            BuildCommand();

            return _stepBuilder;
        }

        public ProcessManagerStepBuilder ExecuteWithNoConcurreny()
        {
            _commandVersionNumberResolver = ProcessManagerVersionNumberResolver.QuerVersionNumberFromEventStore;
            BuildCommand();
            return _stepBuilder;
        }

        private void BuildCommand()
        {
            IProcessManagerCommand command;
            // The type given at construction picks the wrapper class; any value other than Change
            // or Compensation throws before the callback runs, so nothing is added to the step.
            switch (_commandType)
            {
                case ProcessManagerCommandType.Change:
                  command = new ProcessManagerChangeCommand<T>(_logger, _repository, _commandhandler, _command, _commandVersionNumberResolver);
                    break;
                case ProcessManagerCommandType.Compensation:
                   command = new ProcessManagerCompendateCommand<T>(_logger, _repository, _commandhandler, _command, _commandVersionNumberResolver);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // For builders that the step builder creates, this callback is its AddCommmandToStep.
            _addCommand.Invoke(command);
        }
    }
}
