/*
 * Tests BackgroundJobScheduler and two script-running background operations. Queued operations
 * must run one at a time in queue order. A thrown exception must leave the job finished, marked
 * with an error, and holding an error log line. Update notifications must name the job and the
 * transition. Listing must show the newest job first. WorkOperation runs its delegate inside
 * StartAsync. The Notifications fake records updates under a lock, because the scheduler can
 * report from another thread while the test reads. The script operations run against a fake runner
 * that always exits with 1, and each must return a failed result.
 */
using Microsoft.Extensions.Logging.Abstractions;
using SollaRix.Server.BackgroundOperations;
using SollaRix.Server.Commands;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Systems.Contract.BackgroundJobs;
using SollaRix.Server.Domain.Systems.MaintenanceTasks;
using SollaRix.Server.Domain.Systems.ScriptRunner;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Server.SSHScriptRunner;

namespace SollaRix.Server.Tests.Domain;

public class BackgroundJobSchedulerTests
{
    /// <summary>
    /// Runs the delegate synchronously inside StartAsync and stores its return value as Result. An
    /// exception from the delegate escapes StartAsync, and the failing job depends on this.
    /// onChange is ignored.
    /// </summary>
    private sealed class WorkOperation(string name, Func<BackgroundOperation, BackgroundOperationResult> work) : BackgroundOperation
    {
        public override string Name => name;

        public override Task<IBackgroundOperationContext> StartAsync(Func<Guid, ValueTask> onChange)
        {
            Result = work(this);
            // The returned context is a dummy, so nothing is tracked once the operation has
            // started.
            return Task.FromResult<IBackgroundOperationContext>(new DummyBackgroundOperationContext());
        }

        public override Task StopAsync() => Task.CompletedTask;
    }

    /// <summary>Records which jobs were announced as updated.</summary>
    private sealed class Notifications : INotificationService
    {
        public List<(Guid Id, string Reason)> Updates { get; } = new();
        /// <summary>
        /// Adds under the same lock the test takes before checking Updates. NotifyOnUpdateAsync is
        /// the only member that records anything.
        /// </summary>
        public ValueTask NotifyOnUpdateAsync(string entityType, Guid entityId, string reason) { lock (Updates) Updates.Add((entityId, reason)); return ValueTask.CompletedTask; }
        public ValueTask NotifyOnPatchUpdateAsync(string entityType, Guid entityId, IPatch patch, string reason) => ValueTask.CompletedTask;
        public ValueTask NotifyOnListChangeAsync(string entityType, string reason, IQueryContext context = null!) => ValueTask.CompletedTask;
        public void RegisterSubscription(NotificationSubscription subscription) { }
        public void RemoveSubscription(NotificationSubscription subscription) { }
        public ValueTask NotifyAsync(IList<NotificationObject?> notifications) => ValueTask.CompletedTask;
        public ValueTask NotifyNotNullableAsync(IList<NotificationObject> contextNotifications) => ValueTask.CompletedTask;
    }

    /// <summary>
    /// Wraps GetBackgroundJob in a query context with a null transaction, so the handler is
    /// expected to answer from the scheduler's own state.
    /// </summary>
    private static async Task<BackgroundJobDto> JobAsync(BackgroundJobScheduler scheduler, Guid id)
    {
        var context = new QueryContext<GetBackgroundJob> { Query = new GetBackgroundJob { BackgroundJobId = id }, Transaction = null!, CancellationToken = default };
        return (await scheduler.HandleAsync(context)).Result;
    }

    [Fact]
    public async Task Queued_jobs_run_in_order_and_a_failing_one_is_kept_with_its_error()
    {
        var notifications = new Notifications();
        // Both factories return null. The operations queued here never ask for what those
        // factories build.
        using var scheduler = new BackgroundJobScheduler(NullLogger<BackgroundJobScheduler>.Instance, _ => null!, _ => null!, notifications);
        var order = new List<string>();
        // Records that it started, then throws, so the scheduler has to catch the failure and
        // still go on to the next job.
        var failing = new WorkOperation("vacuum", _ => { order.Add("vacuum"); throw new InvalidOperationException("disk full"); });
        var working = new WorkOperation("backup", operation =>
        {
            order.Add("backup");
            // The logged line must later show up among the job's OutputLines.
            operation.Log("written");
            return new SuccessBackgroundOperationResult();
        });

        // The failing job is queued first, so "vacuum" must appear before "backup" if jobs run in
        // queue order.
        scheduler.Queue(failing);
        scheduler.Queue(working);
        // Polls every 50 ms, up to 100 times (about 5 seconds), until the second job has
        // FinishedOn. Because jobs run in order, the first job is finished by then too. If the
        // wait runs out, the asserts below fail.
        for (var i = 0; i < 100 && (await JobAsync(scheduler, working.Id)).FinishedOn == null; i++)
        {
            await Task.Delay(50);
        }

        var failed = await JobAsync(scheduler, failing.Id);
        var done = await JobAsync(scheduler, working.Id);
        Assert.Equal(["vacuum", "backup"], order);
        Assert.True(failed.HasError);
        Assert.NotNull(failed.FinishedOn);
        Assert.Contains(failed.OutputLines, l => l.Severity == SollaRix.Server.Domain.Systems.Contract.BackgroundJobs.OperationLogSeverity.Error);
        Assert.False(done.HasError);
        Assert.IsType<SuccessOperationResultDto>(done.Result);
        Assert.Contains(done.OutputLines, l => l.Message == "written");
        lock (notifications.Updates)
        {
            // The reason strings name the transitions: "MarkFailed" for the throwing job and
            // "MarkFinished" for the successful one.
            Assert.Contains((failing.Id, "MarkFailed"), notifications.Updates);
            Assert.Contains((working.Id, "MarkFinished"), notifications.Updates);
        }

        var list = await scheduler.HandleAsync(new QueryContext<ListBackgroundJobs> { Query = new ListBackgroundJobs(), Transaction = null!, CancellationToken = default });
        // The job queued last is listed first.
        Assert.Equal([working.Id, failing.Id], list.Items.Select(j => j.Id));
    }

    /// <summary>A maintenance script that exits with 1, over SSH and on a Windows host.</summary>
    private sealed class ExitingWithOne : ISSHRunner, IHostScriptRunner
    {
        /// <summary>
        /// Both run methods report exit code 1 with "no space left" on one stream. Every other
        /// member throws, so an unexpected call fails the test.
        /// </summary>
        public Task<SSHRunnerResult> RunScriptOnHostAsync(string scriptPath, string applicationName = null!, string logFileName = null!, bool nohup = true, params string[] arguments) =>
            Task.FromResult(new SSHRunnerResult(1, "no space left", ""));
        public Task<RunCommandResult> RunFileOnWindowsSystemWithHangupAsync(string scriptPath, string[]? arguments = null, string? logFile = null, Action<string>? log = null) =>
            Task.FromResult(new RunCommandResult(1, "no space left", ""));
        public Task<SSHRunnerResult> RunCommandOnHostAsync(string command, bool noHup = false, string application = null!) => throw new NotSupportedException();
        public Task UploadFileAsync(string sourceFilePath, string targetFilePath) => throw new NotSupportedException();
        public Task<SSHFileResponse> DownloadFileAsync(string remotePath, bool fileHasReadPermissions) => throw new NotSupportedException();
        public Task<RunCommandResult> SetPowerShellExecutionPolicyAsync(string policy) => throw new NotSupportedException();
        public Task<RunCommandResult> RunFileOnWindowsSystemWithoutHangupAsync(string scriptPath, string[] arguments, LogFile logFile, Action<string> log) => throw new NotSupportedException();
        public Task<RunCommandResult> RunCommandOnTargetSystemAsync(string file, string[]? arguments = null, string? winLogFile = null) => throw new NotSupportedException();
    }

    [Fact]
    public async Task A_maintenance_script_that_exits_non_zero_fails_its_job()
    {
        var runner = new ExitingWithOne();
        // Each run gets a fresh context with its own logger and a no-op change callback.
        BackgroundOperationContext Context() => new() { OnChange = () => ValueTask.CompletedTask, Logger = new OperationLogger() };
        // The SSH config has an empty password. The runner factory ignores the config and always
        // returns the fake runner.
        var overSsh = new ScriptOverSshBackgroundOperation(new ScriptOverSshBackgroundJobInput("Database Backup", "scripts/backup.sh", [], false,
            new SSHRunnerConfig("localhost", "admin", ""), "backup"), _ => runner, NullLogger<ScriptOverSshBackgroundOperation>.Instance);
        var onWindows = new ScriptOnWindowsHostBackgroundOperation(new ScriptOnWindowsHostBackgroundJobInput("Database Backup", @"scripts\backup.ps1", [], false, "backup"),
            runner, null!, NullLogger<ScriptOnWindowsHostBackgroundOperation>.Instance);

        // A non-zero exit code must turn into FailBackgroundOperationResult both over SSH and on
        // the Windows host.
        Assert.IsType<FailBackgroundOperationResult>(await overSsh.RunAsync(Context()));
        Assert.IsType<FailBackgroundOperationResult>(await onWindows.RunAsync(Context()));
    }
}
