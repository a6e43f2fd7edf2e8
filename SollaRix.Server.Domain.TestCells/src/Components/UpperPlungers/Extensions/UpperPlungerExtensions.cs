/*
 * Converts an upper plunger model, plus the material it references if one was found, into the DTO
 * sent to callers. The plunger's fields are copied one to one, and the material is reduced to a
 * small reference.
 */
using SollaRix.Server.Domain.TestCells.Components.Materials.Models;
using SollaRix.Server.Domain.TestCells.Components.UpperPlungers.Models;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;

namespace SollaRix.Server.Domain.TestCells.Components.UpperPlungers.Extensions
{
    public static class UpperPlungerExtensions
    {
        public static UpperPlungerDto ToDto(this UpperPlunger upperPlunger, Material? material)
        {
            return new UpperPlungerDto
            {
                Id = upperPlunger.Id,
                Name = upperPlunger.Name,
                PartNumber = upperPlunger.PartNumber,
                Description = upperPlunger.Description,
                ComponentImageId = upperPlunger.ComponentImageId,
                IsPreAssembled = upperPlunger.IsPreAssembled,
                Material = material != null ? new MaterialReferenceDto { MaterialId = material.Id, Name = material.Name } : null
            };
        }
    }
}
