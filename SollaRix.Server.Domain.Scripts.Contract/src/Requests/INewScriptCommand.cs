/*
 * Declares the read-only name and description that a command for creating a new script must
 * expose.
 */
namespace SollaRix.Server.Domain.Scripts.Contract.Requests;

public interface INewScriptCommand
{
    public string Name { get; }
    public string Description { get; }
}
