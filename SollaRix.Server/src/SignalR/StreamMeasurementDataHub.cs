/*
 * Streams measurement series data to SignalR clients. A client that invokes GetStreamReader gets a
 * bounded channel reader at once. A StreamMeasurementData instance, built from a fresh chunk
 * reader and the series registry, fills the channel's writer in the background. On disconnect, any
 * stream held by this hub instance is stopped and then disposed.
 */
using System;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;
using SollaRix.Server.Contract.Infrastructure.Queries.Stream.Definition;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace SollaRix.Server.SignalR
{
    public class StreamMeasurementDataHub : Hub<IStreamMeasurementData>
    {
        private readonly ILogger<StreamMeasurementDataHub> _logger;
        private readonly Func<IStreamChunkReader> _readerFactory;
        private readonly ISeriesExecutionRegistry _seriesRegistry;

        private StreamMeasurementData _stream;

        public StreamMeasurementDataHub(ILogger<StreamMeasurementDataHub> logger,
            ISeriesExecutionRegistry seriesRegistry, Func<IStreamChunkReader> readerFactory)
        {
            _logger = logger;
            _seriesRegistry = seriesRegistry;
            _readerFactory = readerFactory;
        }

        /// <summary>
        /// Clients call this as GetStreamReader, not by its C# name. The token is the cancellation
        /// token SignalR supplies for this stream.
        /// </summary>
        [HubMethodName("GetStreamReader")]
        public ChannelReader<StreamItem> GetTimestampStreamReader(SeriesStreamerConfiguration config,
            CancellationToken token)
        {
            _logger.LogInformation(
                "{Client} => Getting new Stream for {Name} SeriesId: {SeriesId}, MeasurementId: {MeasurementId}, fromPointInTime: {FromPointInTime}",
                Context.ConnectionId, config.SeriesName, config.SeriesId, config.MeasurementId, config.FromPointInTime);

            //SingleReader = false because multiple threads may Get a result calling a logic for example
            var channel = Channel.CreateBounded<StreamItem>(
                new BoundedChannelOptions(100000)
                {
                    SingleReader = false,
                    SingleWriter = true,
                    FullMode = BoundedChannelFullMode.Wait
                });

            // Each call gets its own chunk reader. The channel above holds up to 100000 items, and
            // in Wait mode the writer awaits free space instead of dropping items.
            var reader = _readerFactory();

            _stream = new StreamMeasurementData(_logger, _seriesRegistry, reader,
                new SeriesStreamToClientConfig
                {
                    SeriesName = config.SeriesName,
                    MeasurementId = config.MeasurementId,
                    SeriesId = config.SeriesId,
                    FromPointInTime = config.FromPointInTime,
                    ClientId = Context.ConnectionId
                });

            // StartAsync is not awaited, so the reader goes back to SignalR at once and items flow
            // as they are written. StartAsync is the channel's only writer, which matches
            // SingleWriter.
            _stream.StartAsync(channel.Writer, token).DoNotWait(_logger);


            return channel.Reader;
        }

        public override Task OnConnectedAsync()
        {
            _logger.LogInformation("{Client} => Client connected to MeasurementStream", Context.ConnectionId);

            return base.OnConnectedAsync();
        }

        public override async Task OnDisconnectedAsync(Exception exception)
        {
            _logger.LogTrace(exception, "{Client} => Client disconnected from MeasurementStream", Context.ConnectionId);

            // _stream is set only on a hub instance that served GetStreamReader. StopAsync
            // finishes before Dispose releases the stream.
            if (_stream != null)
            {
                await _stream.StopAsync().ConfigureAwait(false);

                _stream.Dispose();
            }

            await base.OnDisconnectedAsync(exception).ConfigureAwait(false);
        }
    }
}
