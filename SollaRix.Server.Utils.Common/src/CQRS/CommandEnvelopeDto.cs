/*
 * Wraps any command result in an envelope, and implicit conversions let an entity, error or
 * success result be used where an envelope is expected by setting it as Result.
 */
namespace SollaRix.Server.Utils.Common.CQRS;

public record CommandEnvelopeDto
{
    public required ICommandResultDto Result { get; init; }

    public static implicit operator CommandEnvelopeDto(EntityCommandResultDto result) => new() { Result = result };

    public static implicit operator CommandEnvelopeDto(ErrorCommandResultDto result) => new() { Result = result };

    public static implicit operator CommandEnvelopeDto(SuccessCommandResultDto result) => new() { Result = result };
}
