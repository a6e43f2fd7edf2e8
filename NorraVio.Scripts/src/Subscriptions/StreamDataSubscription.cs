/*
 * Buffers stream data results for one StartStreamData request in a bounded channel that many
 * producers write to and one consumer reads through ChannelReader. Producers push export data with
 * SendAsync, plus marker events for end of file, a paused script and going live. Cancel completes
 * the channel, after which SendAsync marks the subscription Canceled and returns false. Callers
 * track IsLive and Position themselves.
 */
using System.Runtime.CompilerServices;
using System.Threading.Channels;
using NorraVio.Core.Message;
using NorraVio.Scripts.Commands;

namespace NorraVio.Scripts.Subscriptions;

public record StreamDataSubscription
{
    /// <summary>
    /// Holds at most 100 items, and in Wait mode a writer awaits until the reader frees space, so a
    /// slow consumer throttles the producers.
    /// </summary>
    private readonly Channel<StreamDataResultItem> _channel = Channel.CreateBounded<StreamDataResultItem>(
        new BoundedChannelOptions(100)
        {
            SingleWriter = false,
            SingleReader = true,
            FullMode = BoundedChannelFullMode.Wait
        });

    public StreamDataSubscription(StartStreamData request)
    {
        Request = request;
        // Reading starts from the position the request asked for.
        Position = request.Position;
    }

    public StartStreamData Request { get; }
    public ChannelReader<StreamDataResultItem> ChannelReader => _channel.Reader;
    public bool IsLive { get; set; }
    public long Position { get; set; }
    public bool Canceled { get; set; }

    public void Cancel()
    {
        _channel.Writer.Complete();
    }

    /// <summary>
    /// Returns false rather than throwing once canceled, which tells callers to stop producing.
    /// </summary>
    public async Task<bool> SendAsync(Dtos.NewExportDataDto data)
    {
        if (Canceled)
        {
            return false;
        }

        try
        {
            await _channel.Writer.WriteAsync(new StreamDataResultItem
            {
                ScriptExecutionId = data.ScriptExecutionId,
                FileName = data.FileName,
                Data = data
            }).ConfigureAwait(false);
            return true;
        }
        catch (ChannelClosedException)
        {
            // Records the closed channel so that later calls return early without trying to write.
            Canceled = true;
            return false;
        }
    }

    public async Task SendEndOfFileAsync(ScriptExecutionId scriptExecutionId, string fileName)
    {
        await _channel.Writer.WriteAsync(new StreamDataResultItem
        {
            ScriptExecutionId = scriptExecutionId,
            FileName = fileName,
            Event = StreamDataResultEvent.EndOfFile
        }).ConfigureAwait(false);
    }

    public async Task SendPausedScriptAsync(ScriptExecutionId scriptExecutionId, string fileName)
    {
        await _channel.Writer.WriteAsync(new StreamDataResultItem
        {
            ScriptExecutionId = scriptExecutionId,
            FileName = fileName,
            Event = StreamDataResultEvent.PausedScript
        }).ConfigureAwait(false);
    }

    public async Task SendNowLiveAsync(ScriptExecutionId scriptExecutionId, string fileName)
    {
        await _channel.Writer.WriteAsync(new StreamDataResultItem
        {
            ScriptExecutionId = scriptExecutionId,
            FileName = fileName,
            Event = StreamDataResultEvent.Live
        }).ConfigureAwait(false);
    }
}
