using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;


namespace SollaRix.Server.Domain.Controllers.Contract.Connections.Commands;

/// <summary>
/// Command to disconnect a controller from the system
/// </summary>
[EntityInformation(Name = "Controller")]
public class DisconnectTesterCommand : BaseCommand
{
    /// <summary>
    /// Id of the controller to disconnect
    /// </summary>
    public Guid Id { get; set; }
}
