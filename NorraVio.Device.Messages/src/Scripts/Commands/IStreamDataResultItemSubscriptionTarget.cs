/*
 * Receiver for streamed data: three checks report buffer or storage fill, and three async handlers
 * take each item, error or unrecoverable connection with its StartStreamData request.
 */
using System.Threading.Tasks;

namespace NorraVio.Device.Messages.Scripts.Commands
{
    public interface IStreamDataResultItemSubscriptionTarget
    {
        bool IsAlmostFullForStreamData();
        bool IsAlmostEmptyForStreamData();
        bool IsStorageAlmostFullForStreamData();
        Task OnStreamDataMessageAsync(StartStreamData request, StreamDataResultItem item);
        Task OnStreamDataErrorAsync(StartStreamData request, System.Exception e);
        Task OnConnectionNotRecoverableAsync(StartStreamData request);
    }
}
