/*
 * Runs queued background operations one at a time on a loop started in the constructor, and
 * answers queries that list them or fetch one by id. Queue adds an operation to a shared list
 * under a lock and releases a semaphore so the loop wakes early. The loop takes the first
 * unstarted operation, stamps StartedOn, runs it, stamps FinishedOn, and sends an update
 * notification at each step. When nothing is pending, it drops operations that finished more than
 * an hour ago and waits up to five seconds for a signal. The CreateAndQueue overloads only wrap
 * script inputs in commands whose Work builds an operation through an injected factory and runs
 * it.
 */
using SollaRix.Server.BackgroundOperations;
using SollaRix.Server.Commands;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Systems.Contract.BackgroundJobs;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Json;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Domain.Systems.MaintenanceTasks;

public class BackgroundJobScheduler
   : IDisposable,
     IListQueryHandler<ListBackgroundJobs, BackgroundJobDto>,
     ISingleQueryHandler<GetBackgroundJob, BackgroundJobDto>,
     IBackgroundJobScheduler
{
   /// <summary>
   /// Entity name passed with the list and item change notifications sent from this class.
   /// </summary>
   private const string NotificationEntityName = "BackgroundJobs";

   private readonly ILogger<BackgroundJobScheduler> _logger;
   private readonly Func<ScriptOverSshBackgroundJobInput, ScriptOverSshBackgroundOperation> _scriptSshDelayedTaskFactory;
   private readonly Func<ScriptOnWindowsHostBackgroundJobInput, ScriptOnWindowsHostBackgroundOperation>
      _scriptWindowsDelayedTaskFactory;
   private readonly INotificationService _notificationService;
   /// <summary>
   /// Holds pending, running and finished operations in queue order; it is read and changed only
   /// under _lock, and entries stay until RemoveOldAsync drops them an hour after FinishedOn.
   /// </summary>
   private readonly List<BackgroundOperation> _tasks = [];
   private readonly object _lock = new();
   /// <summary>
   /// Has a maximum count of one, so several Queue calls made before the loop waits collapse into a
   /// single wake-up.
   /// </summary>
   private readonly SemaphoreSlim _waitSignal = new(0, 1);
   private bool _disposed;

   public BackgroundJobScheduler(ILogger<BackgroundJobScheduler> logger,
      Func<ScriptOverSshBackgroundJobInput, ScriptOverSshBackgroundOperation> scriptSshDelayedTaskFactory,
      Func<ScriptOnWindowsHostBackgroundJobInput, ScriptOnWindowsHostBackgroundOperation> scriptWindowsDelayedTaskFactory,
      INotificationService notificationService)
   {
      _logger = logger;
      _scriptSshDelayedTaskFactory = scriptSshDelayedTaskFactory;
      _scriptWindowsDelayedTaskFactory = scriptWindowsDelayedTaskFactory;
      _notificationService = notificationService;

      // Starts the processing loop without awaiting it and with no cancellation token, so it runs
      // until Dispose sets _disposed or an exception escapes it.
      Task.Factory.StartNew(ProcessAsync, CancellationToken.None, TaskCreationOptions.LongRunning,
         TaskScheduler.Default);
   }

   public void Queue(BackgroundOperation operation)
   {
      lock (_lock)
      {
         _tasks.Add(operation);
         // Signals inside the lock right after the add, so a loop woken by this signal finds the
         // new item.
         SkipWait();
      }

      // Not awaited, so Queue returns without waiting for the list-change notification.
      _notificationService.NotifyOnListChangeAsync(NotificationEntityName, nameof(Queue));
   }

   /// <summary>
   /// Queues nothing itself: it returns a command whose Work, when the command is executed, creates
   /// an SSH operation from the factory and runs it with the command's context.
   /// </summary>
   public ValueTask<OperationCommand<ScriptOverSshBackgroundJobInput>> CreateAndQueueScriptTaskAsyncAsOperationAsync(
      ScriptOverSshBackgroundJobInput sshTask)
   {
      return ValueTask.FromResult(new OperationCommand<ScriptOverSshBackgroundJobInput>
      {
         Parameter = sshTask,
         Description = sshTask.Name,
         Work = ExecuteSshScriptOperationAsync
      });
   }

   /// <summary>
   /// Windows counterpart of the overload above, dispatching to ExecuteWindowsScriptOperationAsync.
   /// </summary>
   public ValueTask<OperationCommand<ScriptOnWindowsHostBackgroundJobInput>>
      CreateAndQueueScriptTaskAsyncAsOperationAsync(
         ScriptOnWindowsHostBackgroundJobInput windowsTask)
   {
      return ValueTask.FromResult(new OperationCommand<ScriptOnWindowsHostBackgroundJobInput>
      {
         Parameter = windowsTask,
         Description = windowsTask.Name,
         Work = ExecuteWindowsScriptOperationAsync
      });
   }

   /// <summary>
   /// Creates a new operation instance from context.Parameter on every run.
   /// </summary>
   private Task<BackgroundOperationResult> ExecuteSshScriptOperationAsync(
      IBackgroundOperationContext<ScriptOverSshBackgroundJobInput> context)
   {
      return _scriptSshDelayedTaskFactory(context.Parameter).RunAsync(context);
   }

   private Task<BackgroundOperationResult> ExecuteWindowsScriptOperationAsync(
      IBackgroundOperationContext<ScriptOnWindowsHostBackgroundJobInput> context)
   {
      return _scriptWindowsDelayedTaskFactory(context.Parameter).RunAsync(context);
   }

   /// <summary>
   /// Release throws SemaphoreFullException when the count is already one, which means a wake-up is
   /// already pending, so that case is ignored.
   /// </summary>
   private void SkipWait()
   {
      try
      {
         _waitSignal.Release();
      }
      catch (SemaphoreFullException)
      {
      }
   }

   private async Task ProcessAsync()
   {
      try
      {
         // _disposed is read only here, at the top of each pass, so Dispose does not interrupt an
         // operation that is already running.
         while (!_disposed)
         {
            // StartedOn is set under the lock, so queries see the operation as running before the
            // first notification goes out.
            var next = GetNextOperationAndStartIt();

            if (next != null)
            {
               try
               {
                  await _notificationService
                     .NotifyOnUpdateAsync(NotificationEntityName, next.Id, nameof(GetNextOperationAndStartIt))
                     .ConfigureAwait(false);
                  await Task.Yield();
                  // The callback lets the operation push item updates while it runs, sending
                  // whatever id the operation passes in.
                  var context = await next.StartAsync(async id =>
                  {
                     await _notificationService.NotifyOnUpdateAsync(NotificationEntityName, id,
                        nameof(GetNextOperationAndStartIt)).ConfigureAwait(false);
                  }).ConfigureAwait(false);
                  // Only a FailBackgroundOperationResult is logged, and a null Result is not. A
                  // failure result still goes through MarkFinished, not MarkFailed.
                  if (next.Result is FailBackgroundOperationResult)
                  {
                     _logger.LogError("Background task {TaskName} finished with result: {ErrorMessage}",
                        next.Name, next.Result?.SerializeObjectWithApplicationOptions());
                  }

                  MarkFinished(next);
                  await _notificationService
                     .NotifyOnUpdateAsync(NotificationEntityName, next.Id, nameof(MarkFinished))
                     .ConfigureAwait(false);
                  // Forwards the notifications the operation collected in its context, after the
                  // finished update has been sent.
                  await _notificationService.NotifyAsync(context.Notifications).ConfigureAwait(false);
               }
               catch (Exception e)
               {
                  // Reached when StartAsync or any notification in the try throws. The error goes
                  // into the operation's own log, which sets HasError, and FinishedOn is stamped.
                  // If the throw came after MarkFinished, FinishedOn is set a second time.
                  _logger.LogError(e, "Unhandled exception during execution of background task {TaskName}", next.Name);
                  MarkFailed(next, e);
                  await _notificationService
                     .NotifyOnUpdateAsync(NotificationEntityName, next.Id, nameof(MarkFailed))
                     .ConfigureAwait(false);
               }
            }
            else
            {
               // Cleanup runs only on passes where no operation is pending, so a steady stream of
               // queued work postpones it.
               await RemoveOldAsync().ConfigureAwait(false);
               // Returns after five seconds, or earlier when Queue signals. The boolean result is
               // ignored because the loop checks the list again either way.
               await _waitSignal.WaitAsync(TimeSpan.FromSeconds(5))
                  .ConfigureAwait(false);
            }
         }
      }
      catch (Exception e)
      {
         // An exception that reaches this point, for example from cleanup or the wait, ends the
         // loop for good, and operations queued after that are never started.
         _logger.LogError(e, "Background Task scheduler stopped due to exception");
      }
   }

   /// <summary>
   /// Runs under _lock so queries never read the log and FinishedOn halfway through an update.
   /// </summary>
   private void MarkFailed(BackgroundOperation next, Exception exception)
   {
      lock (_lock)
      {
         _logger.LogError(exception, "Unhandled exception during execution of background task");
         next.LogError(exception, "Unhandled exception during execution of background task");
         next.FinishedOn = DateTimeOffset.Now;
      }
   }

   private void MarkFinished(BackgroundOperation next)
   {
      lock (_lock)
      {
         next.FinishedOn = DateTimeOffset.Now;
      }
   }

   private BackgroundOperation? GetNextOperationAndStartIt()
   {
      lock (_lock)
      {
         // Because finished items keep their StartedOn, this picks the earliest queued operation
         // that has not run yet.
         var next = _tasks
            .FirstOrDefault(i => i.StartedOn == null);
         if (next != null)
         {
            next.StartedOn = DateTimeOffset.Now;
         }

         return next;
      }
   }

   private async ValueTask RemoveOldAsync()
   {
      var removed = false;
      lock (_lock)
      {
         // For example, an operation that finished at 10:00 is removed on the first idle pass
         // after 11:00. Operations that have not finished are never removed.
         if (_tasks.Any(i => i.FinishedOn.HasValue && i.FinishedOn.Value.AddHours(1) < DateTimeOffset.Now))
         {
            removed = _tasks.RemoveWhere(i => i.FinishedOn.HasValue && i.FinishedOn.Value.AddHours(1) < DateTimeOffset.Now)
               .Any();
         }
      }

      // The list-change notification is sent outside the lock, and only when something was
      // actually removed.
      if (removed)
      {
         await _notificationService.NotifyOnListChangeAsync(NotificationEntityName, nameof(RemoveOldAsync)).ConfigureAwait(false);
      }
   }

   public void Dispose()
   {
      // The loop notices this flag only at the start of its next pass.
      _disposed = true;
      _waitSignal.Dispose();
   }

   /// <summary>
   /// Builds a DTO for every operation under the lock and then keeps the one with the requested id.
   /// SingleOrDefault gives null when no id matches and throws if an id appears twice.
   /// </summary>
   public Task<SingleResult<BackgroundJobDto>> HandleAsync(QueryContext<GetBackgroundJob> context)
   {
      var query = context.Query;
      lock (_lock)
      {
         var result = _tasks
            .Select(t => new BackgroundJobDto(t.Id, t.Name, t.Logger.Entries.Select(e => e.ToOperationLogEntryDto())
               .ToArray(), t.StartedOn, t.FinishedOn, t.HasError,t.Result?.ToOperationResultDto()))
            .SingleOrDefault(item => item.Id == query.BackgroundJobId);
         return Task.FromResult(result.ToSingleResult());
      }
   }

   /// <summary>
   /// Reverse puts the most recently queued operation first, and ToArray builds the snapshot inside
   /// the lock so the result does not share the live list.
   /// </summary>
   public Task<ListResult<BackgroundJobDto>> HandleAsync(QueryContext<ListBackgroundJobs> context)
   {
      lock (_lock)
      {
         return Task.FromResult(
            (ListResult<BackgroundJobDto>)_tasks.Select(t =>
                  new BackgroundJobDto(t.Id, t.Name, t.Logger.Entries.Select(e => e.ToOperationLogEntryDto())
                     .ToArray(), t.StartedOn, t.FinishedOn, t.HasError, t.Result?.ToOperationResultDto()))
               .Reverse()
               .ToArray());
      }
   }
}
