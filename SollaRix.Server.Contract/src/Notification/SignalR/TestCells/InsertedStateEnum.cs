/*
 * NotAvailable is zero, the value a new field holds.
 */
namespace SollaRix.Server.Contract.Notification.SignalR.TestCells;

public enum InsertedStateEnum
{
   NotAvailable,
   Inserted,
   Removed
}
