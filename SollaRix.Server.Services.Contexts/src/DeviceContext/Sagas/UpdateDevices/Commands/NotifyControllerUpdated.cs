using System;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Sagas.UpdateDevices.Commands;

/// <summary>
/// Sent by the update service when a controller update finishes, successful or not.
/// </summary>
public class NotifyControllerUpdated : CommandBase
{ 
    /// <summary>
    /// Was the update successful ?
    /// </summary>
    public bool Successful { get; set; }

    /// <summary>
    /// The device, that was updated
    /// </summary>
    public Guid DeviceId { get; set; }
}
