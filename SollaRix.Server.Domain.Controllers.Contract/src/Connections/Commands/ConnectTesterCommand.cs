using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;


namespace SollaRix.Server.Domain.Controllers.Contract.Connections.Commands;


/// <summary>
/// Command to connect a controller to the system
/// </summary>
[EntityInformation(Name = "Controller")]
public class ConnectTesterCommand : BaseCommand
{
    /// <summary>
    /// Id of the controller to connect
    /// </summary>
    public Guid ControllerId { get; set; }

    /// <summary>
    /// All network addresses of the controller to connect
    /// </summary>
    public string[] NetworkAddresses { get; set; } = null!;

    /// <summary>
    /// Name of the controller to connect
    /// </summary>
    public string Name { get; set; } = null!;

    /// <summary>
    /// If connection should be secure
    /// </summary>
    public bool SecureConnection { get; set; }
}
