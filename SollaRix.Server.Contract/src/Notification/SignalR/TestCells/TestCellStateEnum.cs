/*
 * Inserting is set to 6, leaving 5 unnamed. AssembledAndReusable is 7 and Assembling is 8.
 */
namespace SollaRix.Server.Contract.Notification.SignalR.TestCells;

public enum TestCellStateEnum
{
   Unknown,
   Disassembled,
   Assembled,
   Assigned,
   Running,
   Inserting=6,
   AssembledAndReusable,
   Assembling
}
