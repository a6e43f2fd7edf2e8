/*
 * Patch giving a temperature reading for a controller and a temperature controller; object
 * initializers must set all three members.
 */
using SollaRix.Server.Utils.Common.CQRS;
using System;

namespace SollaRix.Server.Domain.Controllers.Contract.Dtos.Patches;

public class TemperaturePatchDto : IPatch
{
    public required Guid ControllerId { get; set; }
    public required double Temperature { get; set; }
    public required Guid TemperatureControllerId { get; set; }
}
