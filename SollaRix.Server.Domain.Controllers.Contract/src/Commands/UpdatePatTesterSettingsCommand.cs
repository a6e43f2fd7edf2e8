/*
 * Settings change for a tester controller. ControllerId must be set in the initializer, while Name
 * and NetworkAddresses are optional and stay null if omitted.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract.Commands;

[EntityInformation(Name = ControllerConstants.ControllerEntityType)]
public class UpdatePatTesterSettingsCommand : BaseCommand
{
    public required Guid ControllerId { get; set; }
    public string Name { get; init; }
    public string[] NetworkAddresses { get; init; }
}
