/*
 * Keeps the worker boards of all channels in a concurrent map keyed by channel tag, creates them
 * through the factory and starts them later through a subject of tags. That subject is grouped by
 * DeviceNumber, and each group concatenates its start operations, so boards with the same device
 * number start one after another while different device numbers proceed independently. A board
 * must be stored before its tag is pushed, because the start step looks it up by indexer. Every
 * started board's messages are forwarded into the shared Messages stream, which also carries
 * removal notices and completes on dispose.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using NorraVio.Board;
using NorraVio.Board.Messages;
using NorraVio.Device.Connections.Usb;
using NorraVio.Hardware.HardwareCommunications;
using NorraVio.Worker;
using Microsoft.Extensions.Logging;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace NorraVio.Device;

public class BoardCollection : IBoardCollection, IAsyncDisposable
{
    /// <summary>
    /// Both the start pipeline and the public accessors read this map, so entries can appear or
    /// vanish while another thread enumerates it.
    /// </summary>
    private readonly ConcurrentDictionary<ChannelTag, IWorkerBoard> _boards = new();
    private readonly Subject<object> _upstream = new();
    private readonly ILogger<BoardCollection> _logger;
    private readonly IWorkerBoardFactory _workerBoardFactory;
    private readonly Subject<ChannelTag> _connectionsToStart = new();
    private IDisposable _connectionsToStartDisposable;

    public BoardCollection(ILogger<BoardCollection> logger, IWorkerBoardFactory workerBoardFactory)
    {
        _logger = logger;
        _workerBoardFactory = workerBoardFactory;

        // make sure all devices on one ftdi are started in a row

        _connectionsToStartDisposable =
            _connectionsToStart
                .GroupBy(i => i.DeviceNumber)
                .Select(i =>
                    i.Select(j => Observable.FromAsync(async () => await StartInternalAsync(j).ConfigureAwait(false)))
                        .Concat()
                        .Subscribe())
                .Subscribe();
    }

    /// <summary>
    /// ReadOnlyDictionary wraps the live map rather than copying it, so the view shows later
    /// additions and removals.
    /// </summary>
    public ReadOnlyDictionary<ChannelTag, IWorkerBoard> Connections =>
        new(_boards);

    /// <summary>
    /// ToList takes a snapshot, so the returned list does not change when boards are added or
    /// removed later.
    /// </summary>
    public IReadOnlyList<IWorkerBoard> GetConnections() =>
        new ReadOnlyCollection<IWorkerBoard>(_boards.Values.ToList());

    public IWorkerBoard GetWorkerBoard(ChannelTag tag)
    {
        // Returns null rather than throwing when the tag is not stored.
        if (_boards.TryGetValue(tag, out var board))
        {
            return board;
        }

        return null;
    }

    public IWorkerBoard GetWorkerBoard(Guid channelId)
    {
        // Single throws when no board, or more than one board, has this id.
        return _boards.Values.Single(i => i.ChannelTag.Id == channelId);
    }

    public IObservable<object> Messages => _upstream;


    public async Task CreateAndStartAsync(ChannelTag id)
    {
        // Awaiting creation first guarantees the board is in the map before its tag reaches
        // StartInternalAsync.
        await CreateInternalAsync(id).ConfigureAwait(false);
        _connectionsToStart.OnNext(id);
    }

    public async Task RemoveAsync(ChannelTag channelTag)
    {
        // Taking the board out of the map first means lookups stop finding it while it is being
        // shut down.
        if (_boards.TryRemove(channelTag, out var board))
        {
            try
            {
                // Each shutdown step has its own try, so a failing cancel or reset still lets
                // disposal and the removal notice happen.
                try
                {
                    await board.CancelAllWorkWithoutResetAsync("Channel was removed").ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Failed stopping work on channel that shall be removed");
                }

                try
                {
                    await board.CancelAllWorkAndResetChannelAsync("Channel was removed").ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    _logger.LogDebug(e, "Failed stopping work and resetting channel that shall be removed");
                }


                try
                {
                    await board.DisposeAsync().ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Exception during board for board on removal");
                }

                // Sent only after disposal, so subscribers see the notice once the board is shut
                // down; the outer catch also covers exceptions thrown by subscribers here.
                _upstream.OnNext(new BoardRemovedFromCollection(board.ChannelTag));
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed disposing board on removal");
            }
        }
        else
        {
            _logger.LogError("Failed removing board from collection");
        }
    }

    public ChannelTag[] GetChannelTags(string devPath)
    {
        return _boards.Keys.Where(i => i.Path == devPath).ToArray();
    }

    public async Task CreatedSimulatedBoardAndStartAsync(ChannelTag tag)
    {
        var worker = await _workerBoardFactory.CreateSimulatedAsync(tag).ConfigureAwait(false);
        // Stored under the worker's own tag as returned by the factory.
        _boards[worker.ChannelTag] = worker;

        _connectionsToStart.OnNext(tag);
    }

    public async ValueTask DisposeAsync()
    {
        _connectionsToStartDisposable?.Dispose();
        _connectionsToStartDisposable = null;

        // Completing the subject ends every subscription to Messages.
        _upstream.OnCompleted();

        await ValueTask.CompletedTask;
    }

    private async Task CreateInternalAsync(ChannelTag id)
    {
        var worker = await _workerBoardFactory.CreateAsync(id).ConfigureAwait(false);
        _boards[id] = worker;

        // Set to the number of boards in the whole map after insertion, e.g. with two boards
        // stored, adding a third sets 3.
        id.NumberOfDeviceOnFtdi = _boards.Keys.Count;
    }


    private async Task StartInternalAsync(ChannelTag id)
    {
        // The indexer throws KeyNotFoundException if the tag was never created or was already
        // removed.
        var worker = _boards[id];

        // subscribe before connecting
        worker.Messages.Subscribe(i =>
        {
            // Board errors are only logged and not forwarded, so one failing board does not
            // complete or fault the shared stream.
            _upstream.OnNext(i);
        }, e =>
        {
            _logger.LogError(e, "Failed listening to board");
        });

        // The board connection opens the serial port and reports its states itself.
        await worker.StartAsync().ConfigureAwait(false);
    }
}
