namespace NorraVio.Hardware.Messages;

/// <summary>
/// A message published on IHardwareCommunication.Messages: received data, transferred byte counts
/// or errors of the link.
/// </summary>
public interface IHardwareMessage
{
}
