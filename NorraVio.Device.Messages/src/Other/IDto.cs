namespace NorraVio.Device.Messages.Other;

/// <summary>
/// Marks a message a controller sends to the server.
/// </summary>
public interface IDto
{
}
