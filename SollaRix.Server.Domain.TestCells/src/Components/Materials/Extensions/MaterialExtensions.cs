/*
 * Maps a material model to its DTO by copying the identifier, name and description one to one.
 */
using SollaRix.Server.Domain.TestCells.Contract.Dtos;

namespace SollaRix.Server.Domain.TestCells.Components.Materials.Extensions;

public static class MaterialExtensions
{
    public static MaterialDto ToDto(this Models.Material material)
    {
        return new MaterialDto
        {
            Id = material.Id,
            Name = material.Name,
            Description = material.Description,
        };
    }
}
