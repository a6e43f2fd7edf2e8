/*
 * ProcessingFirstLive is zero, so it is the default state.
 */
namespace SollaRix.Server.Contract.Notification.SignalR;

public enum ProcessingSeriesState
{
   ProcessingFirstLive,
   DatabaseWhileLive,
   DatabaseFinishedNoLive
}
