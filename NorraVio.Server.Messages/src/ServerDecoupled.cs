/*
 * Record holding only a server Guid; two instances with equal Guids compare equal under record
 * value equality.
 */
namespace NorraVio.Server.Messages;

public record ServerDecoupled(Guid ServerId);
