/*
 * Command holding only a root password, which defaults to an empty string rather than null.
 */
using SollaRix.Server.Commands.Contract;

namespace SollaRix.Server.Domain.Systems.Contract.Databases;

public class VacuumDatabaseCommand : ICommand
{
    public string RootPassword { get; set; } = "";
}
