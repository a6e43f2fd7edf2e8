/*
 * Runs the script side of the daemon against an in-memory repository: a manager that creates
 * script actors on demand, messages told or asked of those actors, and a script task that sends to
 * a fake board. Every actor the manager creates shares one repository and one scheduler, so data
 * written through an actor can be read straight back from the repository. The fake board fails its
 * first send and records each technical reset, which lets the retry test count sends and wait for
 * resets.
 */
using System.Threading.Channels;
using LiteDB;
using Microsoft.Extensions.Logging.Abstractions;
using NorraVio.Board;
using NorraVio.Board.Messages;
using NorraVio.Core.Message;
using NorraVio.Core.Settings;
using NorraVio.Hardware.Commands;
using NorraVio.Persistance;
using NorraVio.Scripts;
using NorraVio.Scripts.Commands;
using NorraVio.Scripts.Messages;
using NorraVio.Scripts.Subscriptions;
using NorraVio.Scripts.Work;

namespace NorraVio.Tests.Daemon;

public sealed class ScriptRunTests : IDisposable
{
    private readonly LiteDatabase _db = new(new MemoryStream());
    private readonly ScriptActorScheduler _scheduler = new(NullLogger<ScriptActorScheduler>.Instance);
    private readonly LiteDbDataRepository _repository;
    private readonly ScriptActorManager _manager;
    private readonly ScriptExecutionId _id = new(Guid.NewGuid(), 1);

    public ScriptRunTests()
    {
        _repository = new LiteDbDataRepository(_db, NullLogger<LiteDbDataRepository>.Instance);
        // The factory gives every script actor the same repository and scheduler as the test.
        _manager = new ScriptActorManager(NullLogger<ScriptActorManager>.Instance, _repository,
            options => new ScriptActor(options, NullLogger<ScriptActor>.Instance, _repository, _scheduler));
    }

    /// <summary>
    /// The manager goes first, then the scheduler, then the database, since the actors still use
    /// the scheduler and the database while they shut down.
    /// </summary>
    public void Dispose()
    {
        _manager.Dispose();
        _scheduler.Dispose();
        _db.Dispose();
    }

    private ScriptWorkConfiguration Configuration => new("", _id, Guid.Empty, "", Guid.Empty, "", Guid.Empty, "", null, null, null);

    [Fact]
    public async Task An_ask_for_a_run_is_answered_by_its_script_actor()
    {
        await _manager.GetOrCreateAsync(_id);

        // The ask resolves with null once the actor has handled ScriptCreated, and the run can
        // then be found in the repository; the ten-second limit makes a missing answer fail the
        // test.
        Assert.Null(await _manager.AskScriptActorAsync(new ScriptCreated(Configuration)).WaitAsync(TimeSpan.FromSeconds(10)));
        Assert.Contains(_repository.GetAllScripts(), s => s.Id == _id);
    }

    [Fact]
    public async Task A_stream_of_a_file_deleted_after_transfer_gets_end_of_file()
    {
        var actor = await _manager.GetOrCreateAsync(_id);
        List<HeaderFieldType> fields = [new() { Name = "t", Unit = "s", FieldType = "double" }];
        await actor.TellAsync(new ScriptFileHeader(Configuration, "a.txt", fields));
        await actor.TellAsync(new ScriptFileHeader(Configuration, "b.txt", fields));
        // Once a.txt is marked as sent to the server, a stream over it has nothing more to
        // deliver.
        await actor.TellAsync(new MarkScriptDataAsTransferredToServer(_id, "a.txt", null));
        var subscription = new StreamDataSubscription(new StartStreamData(_id, "a.txt", 0));

        await actor.TellAsync(new ScriptActor.Subscribe(subscription));

        // The first item on the subscription channel has to be the end-of-file event, since no
        // data lines come before it.
        var item = await subscription.ChannelReader.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(StreamDataResultEvent.EndOfFile, item.Event);
    }

    /// <summary>
    /// Only the send and reset paths are used; every other member throws, so any unexpected call
    /// fails the test.
    /// </summary>
    private sealed class Board : IBoardConnection
    {
        public int Sent { get; private set; }
        /// <summary>
        /// The semaphore starts at zero and is released once per technical reset, so a test can
        /// wait for each reset in turn.
        /// </summary>
        public SemaphoreSlim Resets { get; } = new(0);

        /// <summary>
        /// The first send fails with an IOException and every later send succeeds, while Sent
        /// counts them all.
        /// </summary>
        public Task ExecuteCommandSequenceAsync(SerialCommandSequence commandSequence) =>
            ++Sent == 1 ? Task.FromException(new IOException("no answer")) : Task.CompletedTask;

        public Task TechnicalResetAsync(string reason)
        {
            Resets.Release();
            return Task.CompletedTask;
        }

        public Hardware.HardwareCommunications.UsbConnectionState State => throw new NotSupportedException();
        public BoardConnectionInput Input => throw new NotSupportedException();
        public ChannelReader<IBoardMessage> Messages => throw new NotSupportedException();
        public Task StartAsync() => throw new NotSupportedException();
        public Task StopAsync() => throw new NotSupportedException();
        public void ExecuteCommandSequence(SerialCommandSequence commandSequence) => throw new NotSupportedException();
        public Task BoardResetAsync(string reason) => throw new NotSupportedException();
        public ValueTask DisposeAsync() => ValueTask.CompletedTask;
    }

    [Fact]
    public async Task A_script_whose_sending_failed_is_sent_again_after_the_reset()
    {
        var board = new Board();
        var task = new ScriptTask(Configuration, new RateLimitSettings(), _manager);
        await task.CreatedAsync();
        // The first send fails, which must lead to a technical reset.
        await task.StartAsync(board);
        Assert.True(await board.Resets.WaitAsync(TimeSpan.FromSeconds(10)));

        // Across the two InitCompleted messages only one more send happens, so Sent ends at 2: the
        // failed try plus one resend.
        await task.HandleAsync(board, new InitCompletedMessage(), _ => ValueTask.CompletedTask);
        Assert.True(await board.Resets.WaitAsync(TimeSpan.FromSeconds(10)));
        await task.HandleAsync(board, new InitCompletedMessage(), _ => ValueTask.CompletedTask);

        Assert.Equal(2, board.Sent);
    }
}
