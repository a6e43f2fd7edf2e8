using NorraVio.Device.Messages.Other;

namespace NorraVio.Device.Messages.Controllers;

/// <summary>
/// Represents a app to messenger connection state changed.
/// </summary>
public record struct ConnectedServersDto(ServerDto[] Servers) : IDto;
