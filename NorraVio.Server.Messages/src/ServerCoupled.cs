/*
 * Immutable record pairing a server Guid with a hostname; two instances compare equal when both
 * values match.
 */
namespace NorraVio.Server.Messages;

public record ServerCoupled(Guid Id, string Hostname);
