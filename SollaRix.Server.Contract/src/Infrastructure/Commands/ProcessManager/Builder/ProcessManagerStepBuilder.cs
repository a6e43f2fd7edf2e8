/*
 * Collects one change command and one compensating command for a single process manager step.
 * ChangeBy and CompensatedBy return command builders wired to AddCommmandToStep, which stores each
 * finished command in the matching slot. NoCompensation fills the compensation slot with a
 * NoCompensationCommand. AddToProcessManager then checks both slots, adds a ProcessManagerStep to
 * the parent builder and returns that builder for the next step.
 */
using SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager.ProcessManagerCommands;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager.Builder
{
    public class ProcessManagerStepBuilder
    {
        private readonly ILogger _logger;
        private readonly ProcessManagerBuilder _processManagerBuilder;
        private readonly IAggregateRepository _repository;
        private IProcessManagerCommand _changeCommand;
        private IProcessManagerCommand _compensatingCommand;

        public ProcessManagerStepBuilder(ILogger logger, IAggregateRepository repository, ProcessManagerBuilder processManagerBuilder)
        {
            _logger = logger;
            _repository = repository;
            _processManagerBuilder = processManagerBuilder;
        }

        public ProcessManagerCommandBuilder<T> ChangeBy<T>(IHandleCommand<T> handler) where T : ICommand
        {
            return new ProcessManagerCommandBuilder<T>(this, _logger, _repository,
                AddCommmandToStep, handler, ProcessManagerCommandType.Change);
        }

        public ProcessManagerCommandBuilder<T> CompensatedBy<T>(IHandleCommand<T> handler) where T : ICommand
        {
            return new ProcessManagerCommandBuilder<T>(this, _logger, _repository,
                AddCommmandToStep, handler, ProcessManagerCommandType.Compensation);
        }

        private void AddCommmandToStep(IProcessManagerCommand command)
        {
            // The slot is chosen by the built command's own CommandType, and registering the same
            // type again replaces the earlier command.
            switch (command.CommandType)
            {
                case ProcessManagerCommandType.Change:
                    _changeCommand = command;
                    break;
                case ProcessManagerCommandType.Compensation:
                    _compensatingCommand = command;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public ProcessManagerStepBuilder NoCompensation()
        {

            // Builds the placeholder through the same command builder path as CompensatedBy, with
            // command concurrency; the step builder it returns is this instance, so returning this
            // continues the same chain.
            var processManagerCommandBuilder  = new ProcessManagerCommandBuilder<NoCompensationCommand>(this, _logger, _repository,
                AddCommmandToStep, new NoCompensationHandler(), ProcessManagerCommandType.Compensation);
            processManagerCommandBuilder.Using(new NoCompensationCommand());
            processManagerCommandBuilder.ExecuteWithCommandConcurrency();
            return this;
        }

        /// <summary>
        /// Throws ArgumentException while either slot is still empty, so a step needs both a change
        /// command and a compensation, where NoCompensation counts, before it is added.
        /// </summary>
        public ProcessManagerBuilder AddToProcessManager()
        {
            CheckCompleteOrThrowException();
            _processManagerBuilder.Add(new ProcessManagerStep(_changeCommand, _compensatingCommand));
            return _processManagerBuilder;
        }

        private void CheckCompleteOrThrowException()
        {
            if (_changeCommand == null) throw new ArgumentException("Command cannot be null");
            if (_compensatingCommand == null) throw new ArgumentException("Compensating Command cannot be null");
        }
    }
}
