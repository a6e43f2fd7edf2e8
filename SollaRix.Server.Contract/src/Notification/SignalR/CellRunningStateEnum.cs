/*
 * Phases of a running cell, with Starting as the zero default.
 */
namespace SollaRix.Server.Contract.Notification.SignalR;
    public enum CellRunningStateEnum
    {
       Starting,
       Started,
       Stopping,
       Finished
    }
