/*
 * Pairs a forward command with the command that undoes it; ProcessManager runs Change in order
 * and, after a later failure, Compensation for each step whose Change succeeded.
 */
using SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager.ProcessManagerCommands;

namespace SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager;

public class ProcessManagerStep
{
    public ProcessManagerStep(IProcessManagerCommand change, IProcessManagerCommand compensation)
    {
        Change = change;
        Compensation = compensation;
    }

    public IProcessManagerCommand Change { get; }

    public IProcessManagerCommand Compensation { get; }
}
