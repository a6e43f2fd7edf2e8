namespace SollaRix.Server.Utils.Common.CQRS;

public static class CommandEnvelopeDtoExtensions
{
    /// <summary>
    /// Wraps any command result, the accepted one included, for sending to a client.
    /// </summary>
    public static CommandEnvelopeDto ToCommandEnvelopeDto(this ICommandResultDto result) => new() { Result = result };
}
