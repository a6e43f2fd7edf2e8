/*
 * Pairs a channel severity level with a message text.
 */
namespace SollaRix.Server.Domain.Controllers.Contract.Dtos;

public record ChannelErrorStateDto(ChannelSeverityEnumDto SeverityEnum, string Message);
