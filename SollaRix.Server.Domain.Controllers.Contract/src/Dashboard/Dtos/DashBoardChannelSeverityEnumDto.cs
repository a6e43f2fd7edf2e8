/*
 * Three severities with implicit values Error 0, Warning 1 and Info 2.
 */
namespace SollaRix.Server.Domain.Controllers.Contract.Dashboard.Dtos;

public enum DashBoardChannelSeverityEnumDto
{
    Error,
    Warning,
    Info
}
