namespace NorraVio.Device.Messages.Messages;

/// <summary>
/// Operating system of the controller, as shown on the information page.
/// </summary>
public record OsDto(string Name, string Version);
