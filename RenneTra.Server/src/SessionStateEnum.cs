/*
 * Names the states a server session can report, from NotStarted through Disposed.
 */
namespace RenneTra.Server;

public enum SessionStateEnum
{
    NotStarted,
    WaitingForNewItems,
    Publishing,
    WaitingForAcknowledge,
    Complete,
    Disposing,
    Disposed,
}
