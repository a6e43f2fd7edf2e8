/*
 * Runs a list of steps through an Appccelerate passive state machine. Each step's change command
 * is executed in the order it was added, and once one fails, the compensation commands of the
 * steps that already succeeded are run. Steps pass through three queues: waiting to run, succeeded
 * and awaiting possible compensation, and finished after overall success. Each transition action
 * fires the next event, so the machine keeps stepping until it reaches Sucessful, RolledBack or
 * Failed. Steps added with AddStep are consumed when RunAsync builds the machine, starts it and
 * fires one Execute event.
 */
using Appccelerate.StateMachine;
using Appccelerate.StateMachine.AsyncMachine;

namespace SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager;

public class ProcessManager
{
    //Command queues!!
    private readonly Queue<ProcessManagerStep> _stepsFinished = new();
    /// <summary>
    /// Holds steps whose change succeeded, in execution order; they are compensated first-in
    /// first-out after a failure, or moved to _stepsFinished on success.
    /// </summary>
    private readonly Queue<ProcessManagerStep> _stepsToCompensate = new();
    /// <summary>
    /// Holds steps not yet executed; each is dequeued before its change runs, so a failing step
    /// leaves this queue and never reaches the compensation queue.
    /// </summary>
    private readonly Queue<ProcessManagerStep> _stepsToRun = new();
    /// <summary>
    /// Created anew by InitStateMachine on every RunAsync call, and unset before the first call.
    /// </summary>
    private AsyncPassiveStateMachine<ProcessManagerStateMachineStates, ProcessManagerStateMachineCommand> _stateMachine;

    public IEnumerable<ProcessManagerStep> StepsToRun => _stepsToRun;

    public IEnumerable<ProcessManagerStep> StepsToCompensate => _stepsToCompensate;

    public IEnumerable<ProcessManagerStep> StepsFinished => _stepsFinished;

    //shared state machine stuff
    public ProcessManagerStateMachineStates Currentstate { get; private set; }

    /// <summary>
    ///     Does whatever work is defined in step by step sequence. In context of that, work means Command Execute.
    /// </summary>
    /// <returns>Task for running the State Machine</returns>
    public async Task RunAsync()
    {
        //instantiation of state machine.
        InitStateMachine();

        // Mirrors each new state into Currentstate; the switch does nothing for the six listed
        // states and throws only for a value outside them.
        _stateMachine.TransitionCompleted += (_, args) =>
        {
            Currentstate = args.NewStateId;
            switch (args.NewStateId)
            {
                case ProcessManagerStateMachineStates.Idle:
                    break;
                case ProcessManagerStateMachineStates.Executing:
                    break;
                case ProcessManagerStateMachineStates.Compensating:
                    break;
                case ProcessManagerStateMachineStates.RolledBack:
                    break;
                case ProcessManagerStateMachineStates.Sucessful:
                    break;
                case ProcessManagerStateMachineStates.Failed:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        };

        // If a transition action throws while in Executing or Compensating, ExecuteFailed is fired
        // so the run still moves toward compensation or Failed; exceptions in the other states are
        // ignored.
        _stateMachine.TransitionExceptionThrown += async (_, args) =>
        {
            switch (args.StateId)
            {
                case ProcessManagerStateMachineStates.Executing:
                    await _stateMachine
                        .Fire(ProcessManagerStateMachineCommand.ExecuteFailed)
                        .ConfigureAwait(false);
                    break;
                case ProcessManagerStateMachineStates.Compensating:
                    await _stateMachine
                        .Fire(ProcessManagerStateMachineCommand.ExecuteFailed)
                        .ConfigureAwait(false);
                    break;

                case ProcessManagerStateMachineStates.Idle:
                    break;
                case ProcessManagerStateMachineStates.RolledBack:
                    break;
                case ProcessManagerStateMachineStates.Sucessful:
                    break;
                case ProcessManagerStateMachineStates.Failed:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        };

        // Start enters Idle; the single Execute event begins the chain, and every later event is
        // fired from inside the transition actions.
        await _stateMachine.Start().ConfigureAwait(false);
        await _stateMachine.Fire(ProcessManagerStateMachineCommand.Execute).ConfigureAwait(false);
    }

    /// <summary>
    ///     Builds the state machine: steps are executed in order; when one fails,
    ///     the steps executed so far are compensated one after another.
    ///     See https://github.com/appccelerate/statemachine/wiki/Asynchronous-Programming-Guide
    /// </summary>
    private void InitStateMachine()
    {
        var builder = new StateMachineDefinitionBuilder<ProcessManagerStateMachineStates, ProcessManagerStateMachineCommand>();

        // From Idle, an empty run queue goes straight to Sucessful, so a manager with no steps
        // succeeds without executing anything.
        builder
            .In(ProcessManagerStateMachineStates.Idle)
            .On(ProcessManagerStateMachineCommand.Execute)
            .If(() => StepsToRunAvailable())
            .Goto(ProcessManagerStateMachineStates.Executing)
            .Execute(ExecuteNextCommandAsync)
            .Otherwise()
            .Goto(ProcessManagerStateMachineStates.Sucessful)
            .Execute(CleanSucessful);


        // Executing re-enters itself once per step. Example: with steps A, B, C where C's change
        // returns false, A and B sit in the compensation queue. ExecuteFailed then leads to
        // Compensating, A and then B are compensated, and the next Execute with an empty queue
        // ends in RolledBack. If the very first step fails, nothing is queued and the run goes
        // directly to RolledBack.
        builder
            .In(ProcessManagerStateMachineStates.Executing)
            .On(ProcessManagerStateMachineCommand.Execute)
            .If(() => StepsToRunAvailable())
            .Goto(ProcessManagerStateMachineStates.Executing)
            .Execute(ExecuteNextCommandAsync)
            .Otherwise()
            .Goto(ProcessManagerStateMachineStates.Sucessful)
            .Execute(CleanSucessful)
            .On(ProcessManagerStateMachineCommand.ExecuteFailed)
            .If(() => StepsToCompensateAvailable())
            .Goto(ProcessManagerStateMachineStates.Compensating)
            .Execute(ExecuteNextCompensateAsync)
            .Otherwise()
            .Goto(ProcessManagerStateMachineStates.RolledBack);


        // A compensation that returns false or throws ends in Failed, and any compensation steps
        // not yet run stay in their queue.
        builder
            .In(ProcessManagerStateMachineStates.Compensating)
            .On(ProcessManagerStateMachineCommand.Execute)
            .If(() => StepsToCompensateAvailable())
            .Goto(ProcessManagerStateMachineStates.Compensating)
            .Execute(ExecuteNextCompensateAsync)
            .Otherwise()
            .Goto(ProcessManagerStateMachineStates.RolledBack)
            .On(ProcessManagerStateMachineCommand.ExecuteFailed)
            .Goto(ProcessManagerStateMachineStates.Failed);

        // Resets the exposed state to Idle before the initial state is taken from it.
        Currentstate = ProcessManagerStateMachineStates.Idle;

        builder
            .WithInitialState(Currentstate);

        _stateMachine = builder
            .Build()
            .CreatePassiveStateMachine();
    }

    /// <summary>
    /// After success, moves every step from the compensation queue to _stepsFinished, keeping
    /// execution order.
    /// </summary>
    private void CleanSucessful()
    {
        while (_stepsToCompensate.Any()) _stepsFinished.Enqueue(_stepsToCompensate.Dequeue());
    }

    private bool StepsToRunAvailable()
    {
        return _stepsToRun.Any();
    }

    private async Task ExecuteNextCommandAsync()
    {
        if (StepsToRunAvailable())
        {
            //get a step and try to process it
            var step = _stepsToRun.Dequeue();
            // For ProcessManagerCommand, ExecuteAsync returns false both when the handler result
            // is unsuccessful and when the handler threw, because it logs the exception and does
            // not rethrow it.
            var theCommand = step.Change;
            try
            {
                if (await theCommand.ExecuteAsync().ConfigureAwait(false))
                {
                    //only the steps that do change something need to be compensated, store it for later use.
                    _stepsToCompensate.Enqueue(step);
                    // Fired from inside the action, this event drives the next transition: either
                    // another step or, once the run queue is empty, Sucessful.
                    await _stateMachine.Fire(ProcessManagerStateMachineCommand.Execute).ConfigureAwait(false);
                }
                else
                {
                    await _stateMachine
                        .Fire(ProcessManagerStateMachineCommand.ExecuteFailed)
                        .ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                await _stateMachine
                    .Fire(ProcessManagerStateMachineCommand.ExecuteFailed)
                    .ConfigureAwait(false);
            }
        }
    }

    private async Task ExecuteNextCompensateAsync()
    {
        // Compensations are taken from the front of the queue, so the earliest executed step is
        // undone first.
        if (StepsToCompensateAvailable())
        {
            //get a step and try to process it
            var theCommand = _stepsToCompensate.Dequeue().Compensation;
            try
            {
                if (await theCommand.ExecuteAsync().ConfigureAwait(false))
                {
                    // Continues with the next compensation, or moves to RolledBack once all of
                    // them are done.
                    await _stateMachine.Fire(ProcessManagerStateMachineCommand.Execute).ConfigureAwait(false);
                }
                else
                {
                    await _stateMachine
                        .Fire(ProcessManagerStateMachineCommand.ExecuteFailed)
                        .ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                await _stateMachine
                    .Fire(ProcessManagerStateMachineCommand.ExecuteFailed)
                    .ConfigureAwait(false);
            }
        }
    }

    private bool StepsToCompensateAvailable()
    {
        return _stepsToCompensate.Any();
    }

    /// <summary>
    /// Steps run in the order they are added.
    /// </summary>
    public void AddStep(ProcessManagerStep step)
    {
        _stepsToRun.Enqueue(step);
    }
}
