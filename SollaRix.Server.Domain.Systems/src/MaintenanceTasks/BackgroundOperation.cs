/*
 * Base for work run by the scheduler. Each instance carries an id, its own log, start and finish
 * stamps and a result, while subclasses supply the name and the start and stop logic.
 */
using SollaRix.Server.BackgroundOperations;

namespace SollaRix.Server.Domain.Systems.MaintenanceTasks;

public abstract class BackgroundOperation
{
   public Guid Id { get; init; } = Guid.NewGuid();

   public IOperationLogger Logger { get; } = new OperationLogger();

   public abstract string Name { get; }

   public DateTimeOffset? StartedOn { get; set; }

   public DateTimeOffset? FinishedOn { get; set; }

   /// <summary>
   /// Set only by the LogError overloads and never cleared afterwards.
   /// </summary>
   public bool HasError { get;private set; }

   public BackgroundOperationResult? Result { get; set; }

   public void Log(string message)
   {
      Logger.LogInfo(message);
   }

   public void LogError(string message)
   {
      HasError = true;
      Logger.LogError(message);
   }

   public void LogError(Exception exception, string message)
   {
      HasError = true;
      Logger.LogError(exception, message);
   }

   /// <summary>
   /// Writes each log entry as time, severity and message, one entry per line.
   /// </summary>
   public string Print()
   {
      return string.Join(Environment.NewLine,
         Logger.Entries.Select(e => $"{e.Timestamp:HH:mm:ss} {e.Severity}: {e.Message}"));
   }

   public abstract Task<IBackgroundOperationContext> StartAsync(Func<Guid, ValueTask> onChange);

   public abstract Task StopAsync();
}
