/*
 * Describes a temperature controller within a channel's state by id, name and fixed flag, all
 * required at construction.
 */
using System;

namespace SollaRix.Server.Domain.Controllers.Contract.Dtos;

public class TemperatureControllerInChannelStateDto
{
    public required Guid TemperatureControllerId { get; set; }
    public required string TemperatureControllerName { get; set; }
    public required bool IsFixed { get; set; }
}
