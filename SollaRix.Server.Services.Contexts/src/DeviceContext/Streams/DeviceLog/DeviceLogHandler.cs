/*
 * Persists log entries through the stream repository one at a time, guarded by a single-slot
 * semaphore. The first time this instance sees a stream id, it caps that stream at 10000 entries.
 * Seen ids live only in memory for the instance's lifetime, so a new instance sets each limit
 * again.
 */
using SollaRix.Server.Contract.Contexts.DeviceContext.Streams.DeviceLog;
using SollaRix.Server.Contract.Infrastructure.Streams;

using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Streams.DeviceLog
{
    public class DeviceLogHandler : IHandleStream<ChannelDeviceLogEntry>
    {
        private readonly IStreamRepository _repository;
        private readonly ILogger<DeviceLogHandler> _logger;
        /// <summary>
        /// Only read or changed while the semaphore is held, since HashSet is not thread-safe.
        /// </summary>
        private readonly HashSet<Guid> _streamExists = new();
        private readonly SemaphoreSlim _isAvailable = new(1, 1);

        private readonly TimeSpan _timeout = TimeSpan.FromSeconds(10);

        public DeviceLogHandler(IStreamRepository repository, ILogger<DeviceLogHandler> logger)
        {
            _repository = repository;
            _logger = logger;
        }

        public async Task<StreamResult> HandleAsync(ChannelDeviceLogEntry data)
        {
            // Waits at most ten seconds for the slot; on timeout the entry is dropped without
            // touching the repository.
            if (!await _isAvailable
                    .WaitAsync(_timeout)
                    .ConfigureAwait(false))
            {
                _logger.LogError("Could not store device log. Timeout");
                return new StreamResult {IsSuccessful = false};
            }
            
            try
            {
                var setLimit = false;
                // The id is recorded before persisting; the limit is set only if this first
                // persist succeeds.
                if (!_streamExists.Contains(data.StreamId))
                {
                    _streamExists.Add(data.StreamId);
                    setLimit = true;
                }
                var result = await _repository.PersistAsync(data).ConfigureAwait(false);

                if (result.IsSuccessful & setLimit)
                {
                    await _repository.SetLimitAsync(data.StreamId, 10000).ConfigureAwait(false);
                }

                return new StreamResult {IsSuccessful = result.IsSuccessful};
            }
            finally
            {
                // Released in finally so a repository exception cannot leave the slot taken and
                // block all later calls.
                _isAvailable.Release();        
            }
            
        }
    }
}
