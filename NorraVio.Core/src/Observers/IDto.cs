namespace NorraVio.Core.Observers;

/// <summary>
/// Marks a type that may be sent to observing clients through IDeviceObserver.
/// </summary>
public interface IDto
{
}
