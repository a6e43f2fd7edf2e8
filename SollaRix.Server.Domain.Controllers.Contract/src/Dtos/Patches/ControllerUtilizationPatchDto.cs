/*
 * Patch carrying new utilization values for the controller identified by ControllerId.
 */
using SollaRix.Server.Utils.Common.CQRS;
using System;

namespace SollaRix.Server.Domain.Controllers.Contract.Dtos.Patches;

public class ControllerUtilizationPatchDto : IPatch
{
    public Guid ControllerId { get; set; }
    public UtilizationDto Values { get; set; }
}
