/*
 * An IDto record with no fields, so its type alone carries the update.
 */
using NorraVio.Device.Messages.Other;

namespace NorraVio.Device.Messages.Controllers;

public record ControllerStateUpdatedDto : IDto;
