using System.Collections.Generic;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Integrations.Contract.Dtos;


public record IntegrationControllerDto : IServerDto
{
    /// <summary>
    /// Identifier of the controller. IntegrationChannelDto pairs this value with a channel's Id to
    /// name one channel under this controller.
    /// </summary>
    public required Guid   Id              { get; init; }
    /// <summary>Name of controller.</summary>
    public required string Name            { get; init; }
    /// <summary>List of network addresses on which the testcell controller is visible. (it may differ in environments)</summary>
    public required string[] NetworkAddresses { get; init; }

    /// <summary>List of channels (cells or supply controllers) that are supported via this controller.</summary>
    public required List<IntegrationControllerChannelDto> Channels { get; init; } = [];
}
