/*
 * Lists the lifecycle states of a work item, from Created to Aborted.
 */
namespace NorraVio.Worker.Work.Base;

public enum WorkState
{
    Created,
    Queued,
    Started,
    InProgress,
    Stopped,
    Finished,
    Aborted
}
