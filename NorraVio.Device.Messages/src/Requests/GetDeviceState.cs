using NorraVio.Device.Messages.Controllers;
using NorraVio.Device.Messages.Other;

namespace NorraVio.Device.Messages.Requests;

/// <summary>
/// Server copy of the daemon's request for its complete state (NorraVio.Device.Messages.Requests in
/// NorraVio.Device.Messages.Messages), resolved there by type name.
/// </summary>
public record GetDeviceState : IControllerRequestFor<CompleteControllerDto>;
