/*
 * Same members and order as the dashboard severity enum: Error 0, Warning 1, Info 2.
 */
namespace SollaRix.Server.Domain.Controllers.Contract.Dtos;

public enum ChannelSeverityEnumDto
{
    Error,
    Warning,
    Info
}
