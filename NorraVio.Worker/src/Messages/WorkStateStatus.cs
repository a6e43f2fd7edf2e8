/*
 * Lists three status values a unit of work can report: queued, started and finished.
 */
namespace NorraVio.Worker.Messages;

public enum WorkStateStatus
{
    Queued,
    Started,
    Finished
}
