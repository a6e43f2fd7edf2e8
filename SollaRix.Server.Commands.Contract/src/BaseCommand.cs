/*
 * Abstract root for command classes, implementing the ICommand marker without members.
 */
namespace SollaRix.Server.Commands.Contract;

public abstract class BaseCommand : ICommand
{
    protected BaseCommand() { }
}
