/*
 * An empty sealed record usable as a message that carries no data.
 */
using NorraVio.Device.Messages.Other;

namespace NorraVio.Device.Messages.Controllers;

public sealed record GenericControllerChangeDto : IDto;
