/*
 * Maps a SealingRing domain model to a SealingRingDto by copying its id, name, part number,
 * description and image id field for field.
 */
using SollaRix.Server.Domain.TestCells.Components.SealingRings.Models;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;

namespace SollaRix.Server.Domain.TestCells.Components.SealingRings.Extensions;

public static class SealingRingExtensions
{
    /// <summary>
    /// Copies values only; nothing is trimmed or looked up.
    /// </summary>
    public static SealingRingDto ToDto(this SealingRing sealingRing)
    {
        return new SealingRingDto
        {
            Id = sealingRing.Id,
            Name = sealingRing.Name,
            PartNumber = sealingRing.PartNumber,
            Description = sealingRing.Description,
            ComponentImageId = sealingRing.ComponentImageId,
        };
    }
}
