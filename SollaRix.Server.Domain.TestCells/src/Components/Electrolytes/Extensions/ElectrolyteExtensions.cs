/*
 * Maps an Electrolyte model to the ElectrolyteDto returned by the service's queries, copying id,
 * name, part number, description and image id field for field without changes.
 */
using SollaRix.Server.Domain.TestCells.Components.Electrolytes.Models;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;

namespace SollaRix.Server.Domain.TestCells.Components.Electrolytes.Extensions;

public static class ElectrolyteExtensions
{
    public static ElectrolyteDto ToDto(this Electrolyte electrolyte)
    {
        return new ElectrolyteDto
        {
            Id = electrolyte.Id,
            Name = electrolyte.Name,
            PartNumber = electrolyte.PartNumber,
            Description = electrolyte.Description,
            ComponentImageId = electrolyte.ComponentImageId,
        };
    }
}
