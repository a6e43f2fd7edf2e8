using Microsoft.Extensions.Logging.Abstractions;
using SollaRix.Server.Utils.Common.Actors;
using SollaRix.Server.Utils.Server.Actors;

namespace SollaRix.Server.Tests.Utils;

public class ActorTests
{
    private sealed record Hold : IControllerRequestFor<int>;

    private sealed record Count : IControllerRequestFor<int>;

    private sealed record Sample(int Value);

    private sealed record Reading(int Value) : IControllerRequestFor<int>;

    private sealed class Collector : Actor<int>
    {
        public TaskCompletionSource Gate { get; } = new();
        public List<int> Samples { get; } = [];

        public Collector() : base(NullLogger.Instance)
        {
            RegisterQuery<Hold, int>(async _ => { await Gate.Task; return 1; });
            RegisterQuery<Count, int>(_ => Task.FromResult(Samples.Count));
            RegisterBatch<Sample>(samples =>
            {
                Samples.AddRange(samples.Select(s => s.Value));
                return Task.CompletedTask;
            });
            RegisterBatch<Reading>(_ => Task.CompletedTask);
        }

        protected override void OnException(object message, Exception exception) { }

        protected override Task<int> GenerateStateAsync() => Task.FromResult(Samples.Count);
    }

    [Fact]
    public async Task An_ask_on_a_batch_handler_is_answered_and_asks_still_queued_at_dispose_fail()
    {
        var actor = new Collector();

        await actor.AskAsync(new Sample(7)).WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal([7], actor.Samples);

        // The first ask holds the actor, so the second one is still queued when it is disposed.
        var holding = actor.AskAsync<Hold, int>(new Hold());
        for (var i = 0; i < 1000 && actor.CurrentOrLastProcessedMessage?.Message is not Hold; i++)
        {
            await Task.Delay(10);
        }

        var queued = actor.AskAsync<Count, int>(new Count());
        actor.Dispose();

        await Assert.ThrowsAsync<ObjectDisposedException>(() => queued.WaitAsync(TimeSpan.FromSeconds(10)));
        actor.Gate.SetResult();
        Assert.Equal(1, await holding.WaitAsync(TimeSpan.FromSeconds(10)));
    }

    [Fact]
    public async Task A_typed_ask_on_a_batch_handler_fails_instead_of_waiting_forever()
    {
        using var actor = new Collector();

        await Assert.ThrowsAsync<Exception>(() => actor.AskAsync<Reading, int>(new Reading(7), TimeSpan.FromSeconds(10)));
    }
}
