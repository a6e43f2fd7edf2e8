/*
 * Holds the channel aggregate's state as a snapshot object whose defaults describe a channel with
 * no device, no name, no cell and the NoHardware type. The overrides tell SnapshotBase that
 * snapshots are allowed and set the event count to 100.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate
{
    /// <summary>
    /// ChannelAggregateをスナップショット保存する為の状態遷移オブジェクト
    /// 
    /// スナップショットは任意に定義が可能
    /// </summary>
    public class ChannelSnapshot : SnapshotBase
    {
        public override bool AllowSnapshots => true;
        public override int NumberOfEventsBeforeSnapshot => 100;

        public Guid DeviceId { get; set; } = Guid.Empty;

        /// <summary>
        /// 状態遷移用
        /// </summary>
        public string DeviceName { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public bool IsDeleted { get; set; } = false;
        /// <summary>
        /// This value is derived, not stored: it is true exactly when Cell is null. Assigning a
        /// CellEntity makes the channel unavailable, and setting Cell back to null makes it
        /// available again.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                return (Cell == null);
            }
        }
        public IList<IChannelCapability> Capabilities { get; set; } = new List<IChannelCapability>();
        public CellEntity? Cell { get; set; } = null;
        public CellInfoEntity CellInfo { get; set; } = new CellInfoEntity();
        public CellAssignmentEntity CellAssignment { get; set; } = new CellAssignmentEntity();
        public BoardInfoEntity BoardInfo { get; set; } = null;
        public ChannelType Type { get; set; } = ChannelType.NoHardware;
        public int ChannelNumber { get; set; }
        public bool ResetRequested { get; set; } = false;
    }
}
