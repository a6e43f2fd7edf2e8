using SollaRix.Server.Contract;

namespace SollaRix.Server.Contract.Notification.SignalR.ExperimentCell
{
    /// <summary>
    /// Carries a cell's progress percentage; unlike the record messages, this is a mutable class
    /// compared by reference.
    /// </summary>
    public class ExperimentCellPercentageAddedMessage : IConcurrentSignalRMessage
    {
        public Guid ExperimentCellId { get; set; }

        public Guid ExperimentId { get; set; }

        public decimal Percentage { get; set; }
    }
}
