/*
 * Pairs a stream with the key that identifies its session.
 */
using RenneTra.Shared.Data;

namespace RenneTra.Server
{
	public record ServerSessionConfig(IStream Stream, SessionKey Key);
}
