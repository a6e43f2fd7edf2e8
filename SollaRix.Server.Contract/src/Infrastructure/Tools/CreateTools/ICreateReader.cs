/*
 * Reads a list of commands, where T must implement ICommand.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Contract.Infrastructure.Tools.CreateTools;

public interface ICreateReader<T> where T : ICommand
{
    IList<T> Read();
}
