/*
 * Pairs a dashboard channel's error severity with its message text.
 */
namespace SollaRix.Server.Domain.Controllers.Contract.Dashboard.Dtos;

public record DashBoardChannelErrorStateDto(DashBoardChannelSeverityEnumDto SeverityEnum, string Message);
