namespace NorraVio.Device.Messages.Controllers.Commands;

using NorraVio.Device.Messages.Other;

/// <summary>
/// Represents a request to set some specific server information.
/// </summary>
/// <param name="StorageCapacityUtilization">The percentage of the storage capacity that is in use.</param>
public record SetServerInformationCommand(double StorageCapacityUtilization) : IControllerRequest;
