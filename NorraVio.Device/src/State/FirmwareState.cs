/*
 * Record holding a firmware's version and date, both kept as plain strings.
 */
using System;

namespace NorraVio.Device.State
{
    public record FirmwareState(string Version, string Date);
}
