using System.Threading.Channels;
using Microsoft.Extensions.Logging.Abstractions;
using NorraVio.Device.Messages.Other;
using NorraVio.Device.Messages.Scripts;
using NorraVio.Device.Messages.Scripts.Commands;
using SollaRix.Server.Domain.Controller.Runtime;
using SollaRix.Server.Domain.Controller.Runtime.Connection;
using SollaRix.Server.Domain.Controller.Runtime.States.Controller;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.Utils.Server.Actors.Scheduling;
using SollaRix.Server.Utils.Server.StreamControl;

namespace SollaRix.Server.Tests.Domain;

public class ControllerStreamSubscriptionTests
{
    /// <summary>
    /// A controller link whose streams hand out the lines queued for them; only the stream calls are used.
    /// </summary>
    private sealed class StreamingConnection : IControllerConnection
    {
        /// <summary>
        /// Settable so a test can drop and restore the link between checks.
        /// </summary>
        public bool IsConnected { get; set; } = true;
        public List<StartStreamData> Started { get; } = new();
        /// <summary>
        /// Each stream start consumes one queued batch; with the queue empty the stream has no
        /// items.
        /// </summary>
        public Queue<StreamDataResultItem[]> Streams { get; } = new();
        public List<ControllerStreamDataSubscription> Subscriptions { get; } = new();
        /// <summary>Thrown by the next start of a stream, once.</summary>
        public Exception? FailNextStart { get; set; }

        public Task<ChannelReader<StreamDataResultItem>> StartStreamAsync(StartStreamData message, CancellationToken token)
        {
            Started.Add(message);
            // Cleared before throwing, so only the next start fails and later starts go through.
            if (FailNextStart is { } failure)
            {
                FailNextStart = null;
                throw failure;
            }
            // The writer is never completed, so the stream stays open after its preloaded items
            // are read.
            var channel = Channel.CreateUnbounded<StreamDataResultItem>();
            foreach (var item in Streams.Count > 0 ? Streams.Dequeue() : [])
            {
                channel.Writer.TryWrite(item);
            }

            return Task.FromResult(channel.Reader);
        }

        public Task StartAsync(ControllerSettings controllerSettings, string serverHostName, Func<Result<ControllerEventArgs>, Task> listener) => throw new NotSupportedException();
        public Task<Coupling> CoupleAsync(string ip, string serverHostName) => throw new NotSupportedException();
        public Task<Result<bool>> DecoupleAsync() => throw new NotSupportedException();
        public Task<string> GetCertificateThumbprintAsync(string ip) => throw new NotSupportedException();
        public Task<Result<bool>> AskControllerAsync(IControllerRequest message) => throw new NotSupportedException();
        public Task<Result<bool>> TellControllerAsync(IControllerRequest message) => throw new NotSupportedException();
        public Task<Result<bool>> TellScriptAsync(IControllerRequest message) => throw new NotSupportedException();
        public Task<Result<bool>> AskScriptAsync(IControllerRequest message) => throw new NotSupportedException();
        public Task<Result<bool>> TellMaintenanceAsync(IControllerRequest message) => throw new NotSupportedException();
        public Task<IControlledStream> StreamDataAsync(StartStreamData request, IStreamDataResultItemSubscriptionTarget target) => throw new NotSupportedException();
        public ValueTask DisposeAsync() => ValueTask.CompletedTask;
    }

    private sealed class Collector : IStreamDataResultItemSubscriptionTarget
    {
        /// <summary>
        /// Full drives both buffer checks at once: when set the target is almost full and not
        /// almost empty, and the reverse when cleared.
        /// </summary>
        public bool Full;
        public List<StreamDataResultItem> Items { get; } = new();
        public bool NotRecoverable;

        public bool IsAlmostFullForStreamData() => Full;
        public bool IsAlmostEmptyForStreamData() => !Full;
        public bool IsStorageAlmostFullForStreamData() => false;
        /// <summary>
        /// Stores every item, including event items without data, which the tests filter out by
        /// checking Data.
        /// </summary>
        public Task OnStreamDataMessageAsync(StartStreamData request, StreamDataResultItem item) { Items.Add(item); return Task.CompletedTask; }
        public Task OnStreamDataErrorAsync(StartStreamData request, Exception e) => Task.CompletedTask;
        /// <summary>
        /// Set when the subscription reports the connection as not recoverable; the disposal test
        /// expects this.
        /// </summary>
        public Task OnConnectionNotRecoverableAsync(StartStreamData request) { NotRecoverable = true; return Task.CompletedTask; }
    }

    /// <summary>
    /// Static so that Line and Subscribe share one execution id with attempt 1.
    /// </summary>
    private static readonly ScriptExecutionId Execution = new(Guid.NewGuid(), 1);

    /// <summary>
    /// Each line carries its line number and one column value for the subscribed file data.csv.
    /// </summary>
    private static StreamDataResultItem Line(long number) => new()
    {
        ScriptExecutionId = Execution, FileName = "data.csv",
        Data = new NewExportDataDto(Execution, "data.csv", number, new Dictionary<string, string> { ["U"] = "3.7" }, true)
    };

    private static (ControllerStreamDataSubscription, StreamingConnection, Collector) Subscribe()
    {
        var scheduler = new BasicScheduler(NullLogger.Instance);
        scheduler.Dispose(); // the test drives the checks itself
        var connection = new StreamingConnection();
        var target = new Collector();
        var subscription = new ControllerStreamDataSubscription(NullLogger<ControllerStreamDataSubscription>.Instance, target, scheduler,
            new StartStreamData(Guid.NewGuid(), Execution, "data.csv", 40), _ => Task.CompletedTask) { Connection = connection };
        return (subscription, connection, target);
    }

    [Fact]
    public async Task A_lost_connection_is_reported_once_and_the_stream_resumes_after_the_last_delivered_line()
    {
        var (subscription, connection, target) = Subscribe();
        connection.Streams.Enqueue([Line(40), Line(41)]);

        await subscription.SchedulerCheckAsync();
        Assert.Equal(40, connection.Started.Single().Position);
        Assert.Equal(ControlledStreamState.Initiated, subscription.State);
        // The target receives a ContinueConnection event item before the data lines.
        Assert.Equal(StreamDataResultEvent.ContinueConnection, target.Items[0].Event);
        Assert.Equal([40L, 41L], target.Items.Where(i => i.Data != null).Select(i => i.Data!.Value.LineNumber));

        connection.IsConnected = false;
        // Two checks while disconnected: the loss is reported only once and no new stream is
        // started.
        await subscription.SchedulerCheckAsync();
        await subscription.SchedulerCheckAsync();
        Assert.Equal(ControlledStreamState.ConnectionLost, subscription.State);
        Assert.Single(target.Items, i => i.Event == StreamDataResultEvent.StoppedOrLostConnection);
        Assert.Single(connection.Started);

        connection.IsConnected = true;
        await subscription.SchedulerCheckAsync();
        Assert.Equal(42, connection.Started[1].Position);
        Assert.Equal(40, subscription.Request.Position);
    }

    [Fact]
    public async Task A_stream_whose_start_fails_once_is_started_again_on_the_next_check()
    {
        var (subscription, connection, target) = Subscribe();
        connection.FailNextStart = new IOException("connection reset");
        connection.Streams.Enqueue([Line(40), Line(41)]);

        // The first check hits the injected IOException; the second starts again at 40 and
        // delivers both lines.
        await subscription.SchedulerCheckAsync();
        await subscription.SchedulerCheckAsync();

        Assert.Equal([40L, 40L], connection.Started.Select(s => s.Position));
        Assert.Equal([40L, 41L], target.Items.Where(i => i.Data != null).Select(i => i.Data!.Value.LineNumber));
    }

    [Fact]
    public async Task A_full_consumer_holds_the_stream_until_it_is_almost_empty_and_disposal_ends_it_for_good()
    {
        var (subscription, connection, target) = Subscribe();
        target.Full = true;

        // With the target full, the check starts no stream and leaves the subscription in
        // SkipToNewBufferReception.
        await subscription.SchedulerCheckAsync();
        Assert.Empty(connection.Started);
        Assert.Equal(ControlledStreamState.SkipToNewBufferReception, subscription.State);

        target.Full = false;
        // Once the target is no longer full, the next check starts the stream.
        await subscription.SchedulerCheckAsync();
        Assert.Single(connection.Started);

        // Disposal reports the connection as not recoverable and ends with a
        // StoppedOrLostConnection item.
        await subscription.DisposeAsync();
        Assert.True(target.NotRecoverable);
        Assert.Equal(StreamDataResultEvent.StoppedOrLostConnection, target.Items[^1].Event);
        // After disposal a check returns false and starts no further stream.
        Assert.False(await subscription.SchedulerCheckAsync());
        Assert.Single(connection.Started);
    }
}
