/*
 * Contract that reports whether the connection was lost and sends any IDto message to the client
 * asynchronously.
 */
namespace NorraVio.Core.Observers
{
    public interface IDeviceObserver
    {
        bool LostConnection { get; }

        Task SendToClientAsync<T>(T message) where T : IDto;
    }
}
