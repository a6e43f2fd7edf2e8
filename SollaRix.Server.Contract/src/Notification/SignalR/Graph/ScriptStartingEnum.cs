/*
 * Unknown is zero, so an unset value reads as Unknown.
 */
namespace SollaRix.Server.Contract.Notification.SignalR.Graph;

public enum ScriptStartingEnum
{
   Unknown,
   Preparing,
   Running
}
