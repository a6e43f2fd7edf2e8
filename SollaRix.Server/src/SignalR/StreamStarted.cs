/*
 * Defines IStreamItem types that mark stream start, the switch to live, and finish, plus
 * StreamLoadStatus with its Percentage.
 */
namespace SollaRix.Server.SignalR
{
    public class StreamStarted : IStreamItem
    {
    }

    public class StreamLoadStatus : IStreamItem
    {
        public double Percentage { get; set; }
    }

    public class StreamSwitchedToLive : IStreamItem
    {
    }

    public class StreamFinished : IStreamItem
    {
    }
}
