/*
 * Session state, its transferred-item count and an optional current item.
 */
using RenneTra.Shared.Data;

namespace RenneTra.Server
{
	public record SessionState(SessionStateEnum State, ulong ItemsTransferred, StreamItem? StreamItem);
}
