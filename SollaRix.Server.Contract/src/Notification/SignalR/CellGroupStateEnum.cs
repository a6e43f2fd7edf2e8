/*
 * Numbering starts at 1, so an unset value of 0 matches no member.
 */
namespace SollaRix.Server.Contract.Notification.SignalR;

public enum CellGroupStateEnum
{
   InDefinition = 1,
   ReadyToStart,
   Running,
   Finished
}
