/*
 * Credentials check for a controller reached by hostname. Only Hostname is required in the
 * initializer; User and Password stay null if omitted.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract.Commands;

[EntityInformation(Name = ControllerConstants.ControllerEntityType)]
public class CheckIsPasswordValidForUpdateOfControllerCommand : BaseCommand
{
    public required string Hostname { get; init; }
    public string User { get; init; }
    public string Password { get; init; }
}
