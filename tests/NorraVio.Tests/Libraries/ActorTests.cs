/*
 * Checks the actor base class: handlers found through the ActorHandler attribute and handlers
 * registered for batches. Messages are handled one at a time, in the order they arrive. An ask
 * resolves with the handler's result or its exception. A message with no matching handler reaches
 * OnException.
 */
using Microsoft.Extensions.Logging.Abstractions;
using NorraVio.Core.Actors;

namespace NorraVio.Tests.Libraries;

public class ActorTests
{
    /// <summary>
    /// Ask requests declare their result type through IControllerRequestFor, with int as the result
    /// here.
    /// </summary>
    private sealed record Add(int A, int B) : IControllerRequestFor<int>
    {
        public string NetworkConnectionId { get; set; } = "";
    }

    private sealed record Divide(int A, int B) : IControllerRequestFor<int>
    {
        public string NetworkConnectionId { get; set; } = "";
    }

    private sealed record Remember(string Text);

    private sealed record Sample(int Value) : IControllerRequestFor<int>
    {
        public string NetworkConnectionId { get; set; } = "";
    }

    private sealed class Calculator() : Actor(NullLogger.Instance)
    {
        public List<string> Remembered { get; } = [];
        public List<Exception> Errors { get; } = [];

        [ActorHandler]
        private Task<int> HandleAsync(Add add) => Task.FromResult(add.A + add.B);

        [ActorHandler]
        private Task<int> HandleAsync(Divide divide) => Task.FromResult(divide.A / divide.B);

        [ActorHandler]
        private Task HandleAsync(Remember remember)
        {
            Remembered.Add(remember.Text);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Collects the errors that reach OnException, so the test can tell which failures came
        /// through this path.
        /// </summary>
        protected override void OnException(object message, Exception exception) => Errors.Add(exception);
    }

    private sealed class Collector : Actor
    {
        public List<int> Samples { get; } = [];

        public Collector() : base(NullLogger.Instance)
        {
            // The batch handler receives a list of Sample messages and produces no result.
            RegisterBatch<Sample>(samples =>
            {
                Samples.AddRange(samples.Select(s => s.Value));
                return Task.CompletedTask;
            });
        }

        protected override void OnException(object message, Exception exception) { }
    }

    [Fact]
    public async Task Asks_are_answered_by_the_matching_handler_and_tells_handled_in_order()
    {
        using var actor = new Calculator();

        await actor.TellAsync(new Remember("a"));
        await actor.TellAsync(new Remember("b"));
        Assert.Equal(5, await actor.AskAsync<Add, int>(new Add(2, 3), TimeSpan.FromSeconds(10)));
        // The ask is handled after both tells, so when it returns the two texts are already
        // stored, in the order they were sent.
        Assert.Equal(["a", "b"], actor.Remembered);

        // A failing handler fails the ask; a message without handler reaches OnException.
        await Assert.ThrowsAsync<DivideByZeroException>(() => actor.AskAsync<Divide, int>(new Divide(1, 0), TimeSpan.FromSeconds(10)));
        await actor.TellAsync("no handler for a string");
        // This ask is handled after the string, so by the time it returns the error for the string
        // has already been recorded.
        Assert.Equal(1, await actor.AskAsync<Add, int>(new Add(1, 0), TimeSpan.FromSeconds(10)));
        // Exactly one error shows that the failed Divide ask went only to its caller and never
        // reached OnException.
        Assert.IsType<NotSupportedException>(Assert.Single(actor.Errors));
    }

    [Fact]
    public async Task An_ask_on_a_batch_handler_is_answered_after_the_batch_and_a_typed_one_fails()
    {
        using var actor = new Collector();

        // An untyped ask on a batch handler resolves with null once the batch containing the
        // message has been handled.
        Assert.Null(await actor.AskAsync(new Sample(7), TimeSpan.FromSeconds(10)));
        Assert.Equal([7], actor.Samples);
        // A batch handler gives no result, so an ask that expects an int fails.
        await Assert.ThrowsAsync<Exception>(() => actor.AskAsync<Sample, int>(new Sample(8), TimeSpan.FromSeconds(10)));
    }
}
