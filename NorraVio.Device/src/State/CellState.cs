/*
 * Record for a cell's pat-button flag and tag, with optional variant, type and version numbers.
 */
using System;

namespace NorraVio.Device.State
{
    public record CellState(
            bool IsPatButton,
            string Tag,
            int? Variant = null,
            int? Type = null,
            int? Version = null
        );
}
