/*
 * Run state of a script, with Waiting as the zero default.
 */
namespace SollaRix.Server.Contract.Infrastructure.Streams.LiveData.Data;

public enum ScriptState
{
   Waiting = default,
   Running = 1,
   Finished = 2,
   Aborted = 3,
   Stopped = 4
}
