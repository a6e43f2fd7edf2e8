/*
 * Maps a lower plunger and an optional material into the transfer object that the service returns,
 * and cuts the material down to its id and name.
 */
using SollaRix.Server.Domain.TestCells.Components.LowerPlungers.Models;
using SollaRix.Server.Domain.TestCells.Components.Materials.Models;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;


namespace SollaRix.Server.Domain.TestCells.Components.LowerPlungers.Extensions;

public static class LowerPlungerExtensions
{
    /// <summary>
    /// The caller looks the material up from the plunger's MaterialId and passes it in. When it
    /// passes null, because there is no id or no match, Material stays null and no error is raised.
    /// </summary>
    public static LowerPlungerDto ToDto(this LowerPlunger lowerPlunger, Material? material)
    {
        return new LowerPlungerDto
        {
            Id = lowerPlunger.Id,
            Name = lowerPlunger.Name,
            ControlHeight = lowerPlunger.ControlHeight,
            PartNumber = lowerPlunger.PartNumber,
            Description = lowerPlunger.Description,
            ComponentImageId = lowerPlunger.ComponentImageId,
            IsPreAssembled = lowerPlunger.IsPreAssembled,
            Material = material == null
                ? null
                : new MaterialReferenceDto
                {
                    MaterialId = material.Id,
                    Name = material.Name
                }
        };
    }
}
