/*
 * Sealed command whose required Name must be set at construction.
 */
namespace SollaRix.Server.Commands.Contract;

public sealed class SystemCommand : ICommand
{
    public required string Name { get; set; }
}
