/*
 * Update request addressed by hostname. Hostname and User are init-only, while Password and
 * TargetVersion can still be overwritten after the command is built.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract.Commands;

[EntityInformation(Name = ControllerConstants.ControllerEntityType)]
public class UpdateControllerCommand(string hostname, string user, string password, string targetVersion) : BaseCommand
{
    public string Hostname { get; init; } = hostname;
    public string User { get; init; } = user;
    public string Password { get; set; } = password;
    public string TargetVersion { get; set; } = targetVersion;
}
