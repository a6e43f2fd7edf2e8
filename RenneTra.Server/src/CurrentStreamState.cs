/*
 * Snapshot record of one stream's counters, per-second rates, queue size and last item types.
 * Every member except BufferState is init-only, so it is fixed once constructed.
 */
using RenneTra.Shared.Data;

namespace RenneTra.Server
{
	public record CurrentStreamState
	{
		public string StreamName { get; init; } = string.Empty;
		public ulong ItemsReTransferred { get; init; }
		public ulong ItemsAdded { get; init; }
		public int RateAddsPerSecond { get; init; }
		public int RateTransferPerSecond { get; init; }
		public ulong ItemsDropped { get; init; }
		public ulong ItemsTransferred { get; init; }
		/// <summary>
		/// This is the only member with a setter, so it can change on an existing instance.
		/// </summary>
		public BufferState BufferState { get; set; }
		public ulong ItemsInQueue { get; init; }
		public string LastAddedItemType { get; init; } = string.Empty;
		public string LastTransferredItemType { get; init; } = string.Empty;
	}
}
