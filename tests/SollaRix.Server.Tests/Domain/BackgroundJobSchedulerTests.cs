/*
 * Checks that the background job scheduler runs queued operations one after another, keeps a
 * failed one together with its error, and reports both through notifications and through its query
 * handlers. WorkOperation runs a supplied delegate synchronously inside StartAsync and stores what
 * it returns as the operation's result. An exception from the delegate therefore leaves StartAsync
 * for the scheduler to handle. Notifications records update reasons under a lock, because the test
 * reads that list while the scheduler may still be adding to it. JobAsync wraps the single-job
 * query so a test can poll a job's state by its id.
 */
using Microsoft.Extensions.Logging.Abstractions;
using SollaRix.Server.BackgroundOperations;
using SollaRix.Server.Commands;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Systems.Contract.BackgroundJobs;
using SollaRix.Server.Domain.Systems.MaintenanceTasks;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Tests.Domain;

public class BackgroundJobSchedulerTests
{
    /// <summary>
    /// Test operation whose whole work is the delegate; the delegate receives the operation itself
    /// so it can write log lines, as the backup delegate does.
    /// </summary>
    private sealed class WorkOperation(string name, Func<BackgroundOperation, BackgroundOperationResult> work) : BackgroundOperation
    {
        public override string Name => name;

        public override Task<IBackgroundOperationContext> StartAsync(Func<Guid, ValueTask> onChange)
        {
            // Runs before any context is returned; if the delegate throws, Result is never
            // assigned and the exception propagates out of StartAsync.
            Result = work(this);
            // The onChange callback is never invoked, so any state change the test sees comes from
            // the scheduler itself.
            return Task.FromResult<IBackgroundOperationContext>(new DummyBackgroundOperationContext());
        }

        public override Task StopAsync() => Task.CompletedTask;
    }

    /// <summary>Records which jobs were announced as updated.</summary>
    private sealed class Notifications : INotificationService
    {
        public List<(Guid Id, string Reason)> Updates { get; } = new();
        /// <summary>
        /// Only update notifications are recorded, as entity id and reason; every other
        /// notification member does nothing.
        /// </summary>
        public ValueTask NotifyOnUpdateAsync(string entityType, Guid entityId, string reason) { lock (Updates) Updates.Add((entityId, reason)); return ValueTask.CompletedTask; }
        public ValueTask NotifyOnPatchUpdateAsync(string entityType, Guid entityId, IPatch patch, string reason) => ValueTask.CompletedTask;
        public ValueTask NotifyOnListChangeAsync(string entityType, string reason, IQueryContext context = null!) => ValueTask.CompletedTask;
        public void RegisterSubscription(NotificationSubscription subscription) { }
        public void RemoveSubscription(NotificationSubscription subscription) { }
        public ValueTask NotifyAsync(IList<NotificationObject?> notifications) => ValueTask.CompletedTask;
        public ValueTask NotifyNotNullableAsync(IList<NotificationObject> contextNotifications) => ValueTask.CompletedTask;
    }

    private static async Task<BackgroundJobDto> JobAsync(BackgroundJobScheduler scheduler, Guid id)
    {
        // Transaction is passed as null, so this works only while the GetBackgroundJob handler
        // does not use it.
        var context = new QueryContext<GetBackgroundJob> { Query = new GetBackgroundJob { BackgroundJobId = id }, Transaction = null!, CancellationToken = default };
        return (await scheduler.HandleAsync(context)).Result;
    }

    [Fact]
    public async Task Queued_jobs_run_in_order_and_a_failing_one_is_kept_with_its_error()
    {
        var notifications = new Notifications();
        // Both factory delegates return null; only operations queued directly are exercised here.
        using var scheduler = new BackgroundJobScheduler(NullLogger<BackgroundJobScheduler>.Instance, _ => null!, _ => null!, notifications);
        var order = new List<string>();
        var failing = new WorkOperation("vacuum", _ => { order.Add("vacuum"); throw new InvalidOperationException("disk full"); });
        var working = new WorkOperation("backup", operation =>
        {
            order.Add("backup");
            operation.Log("written");
            return new SuccessBackgroundOperationResult();
        });

        scheduler.Queue(failing);
        scheduler.Queue(working);
        // Polls every 50 ms for at most 100 rounds, about five seconds, until the backup job has a
        // finish time; backup is queued second, so waiting for it covers both jobs.
        for (var i = 0; i < 100 && (await JobAsync(scheduler, working.Id)).FinishedOn == null; i++)
        {
            await Task.Delay(50);
        }

        var failed = await JobAsync(scheduler, failing.Id);
        var done = await JobAsync(scheduler, working.Id);
        // The order list shows sequential execution: vacuum throws first, yet backup still runs
        // after it.
        Assert.Equal(["vacuum", "backup"], order);
        Assert.True(failed.HasError);
        Assert.NotNull(failed.FinishedOn);
        // The exception from the vacuum delegate shows up as an output line of error severity.
        Assert.Contains(failed.OutputLines, l => l.Severity == SollaRix.Server.Domain.Systems.Contract.BackgroundJobs.OperationLogSeverity.Error);
        Assert.False(done.HasError);
        Assert.IsType<SuccessOperationResultDto>(done.Result);
        Assert.Contains(done.OutputLines, l => l.Message == "written");
        lock (notifications.Updates)
        {
            // Reasons are compared as literal strings, so changing the scheduler's MarkFailed or
            // MarkFinished reason text breaks these assertions.
            Assert.Contains((failing.Id, "MarkFailed"), notifications.Updates);
            Assert.Contains((working.Id, "MarkFinished"), notifications.Updates);
        }

        var list = await scheduler.HandleAsync(new QueryContext<ListBackgroundJobs> { Query = new ListBackgroundJobs(), Transaction = null!, CancellationToken = default });
        // The list query is expected to return the job queued later first.
        Assert.Equal([working.Id, failing.Id], list.Items.Select(j => j.Id));
    }
}
