/*
 * Reader and writer halves of a message pipeline built on the System.Threading.Channels types. The
 * writer queues PipelineMessage items and calls Complete to end the stream, and the reader waits
 * for each one and reads it.
 */
using System.Threading.Channels;
using System.Threading.Tasks;

namespace NorraVio.Infrastructure.Pipeline
{
    public interface IPipelineReader
    {
        ValueTask<bool> WaitToReadMessageAsync(CancellationToken token = default);
        ValueTask<PipelineMessage> ReadMessageAsync(CancellationToken token = default);
    }

    public interface IPipelineWriter
    {
        ValueTask AddMessageToQueueAsync(PipelineMessage message, CancellationToken token = default);

        void Complete();
    }
}
